/*
 * Sets Photoshop's openglEnabled preference by building an ExtendScript action-descriptor script
 * in C# and running it through EvvezoPSWrapper.App.DoJavaScript, returning whether that call
 * succeeded.
 */
using System;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool ToggleOpenGL(bool toggle)
        {
            // The script runs one 'setd' action against the target application. C# bool.ToString
            // yields "True"/"False", so ToLower is needed to produce the JavaScript literals; for
            // example, toggle=false splices in false.
            string script = @"
                var idsetd = charIDToTypeID( 'setd' );
                var desc3 = new ActionDescriptor();
                var idnull = charIDToTypeID( 'null' );
                var ref2 = new ActionReference();
                var idPrpr = charIDToTypeID( 'Prpr' );
                var idCchP = charIDToTypeID( 'CchP' );
                ref2.putProperty( idPrpr, idCchP );
                var idcapp = charIDToTypeID( 'capp' );
                var idOrdn = charIDToTypeID( 'Ordn' );
                var idTrgt = charIDToTypeID( 'Trgt' );
                ref2.putEnumerated( idcapp, idOrdn, idTrgt );
                desc3.putReference( idnull, ref2 );
                var idT = charIDToTypeID( 'T   ' );
                var desc4 = new ActionDescriptor();
                var idMmrU = charIDToTypeID( 'MmrU' );
                var idPrc = charIDToTypeID( '#Prc' );
                desc4.putUnitDouble( idMmrU, idPrc, 58.000000 );
                var idopenglEnabled = stringIDToTypeID( 'openglEnabled' );
                desc4.putBoolean( idopenglEnabled, " + toggle.ToString().ToLower() + @" );
                var idCchP = charIDToTypeID( 'CchP' );
                desc3.putObject( idT, idCchP, desc4 );
                executeAction( idsetd, desc3, DialogModes.NO );
            ";

            try
            {
                EvvezoPSWrapper.App.DoJavaScript(script, null, null);
            }
            catch (Exception)
            {
                // Any exception from the call is swallowed and mapped to false, so callers get no
                // error detail.
                return false;
            }

            // True only means the call returned without throwing; the preference is not read back
            // to confirm it changed.
            return true;
        }
    }
}
