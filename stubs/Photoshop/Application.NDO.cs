// Stand-in for Photoshop, the host program, which is not rebuilt: what NDO reaches beyond the
// rest — the documents collection of the DOM (app.documents).
namespace Photoshop
{
    public partial class Application
    {
        /// <summary>app.documents: the open documents, 1-based.</summary>
        public Collection<Document> Documents => new Collection<Document>(OpenDocuments);
    }
}
