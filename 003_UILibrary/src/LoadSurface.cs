namespace UILibrary
{
}
