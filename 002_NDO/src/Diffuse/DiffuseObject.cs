/*
 * Makes a 'Diffuse map' document by running an action script through the App object's
 * DoJavaScript. The script duplicates the first open document, merged, into a new document with
 * that name. It then embosses the red channel at angle 0 and the green channel at angle 90. Next
 * it applies the layer's red channel back with an overlay blend, then its green channel onto the
 * composite with a normal blend, and finally renames the layer 'Cavity'. Constructing a
 * DiffuseObject runs this once, and App is fetched lazily on that first use.
 */
using System.Windows;
using System.Windows.Forms;

namespace NDO.Diffuse
{
    class DiffuseObject
    {
        /// <summary>
        /// Cached application handle; it stays null until App is first read.
        /// </summary>
        private dynamic m_App = null;
        public DiffuseObject()
        {
            // Each instance produces a new duplicate document straight from its constructor.
            NormalToDiffuse();
        }

        public void NormalToDiffuse()
        {
            // Unlike the cavity script, this one neither adds and removes a layer nor includes
            // channel setup from CWindowFunctions. The channel operations therefore act on
            // whatever layer and channel state the duplicate starts with. Errors from every
            // executeAction are caught and dropped, so the sequence continues after a failed step.
            string js = @"
                    function normalToCavity() {
                        DuplicateToNewDocument('first', 'Diffuse map', true);
	                    var cavity = activeDocument.activeLayer;
	                    selectChannel('Rd  ');
	                    emboss(0, 1, 100);
	                    selectChannel('Grn ');
	                    emboss(90, 1, 100);
	                    applyImage(cavity.name, 0, 'overlay', false);	
	                    selectChannel('RGB ');
	                    applyImage(cavity.name, 1, 'normal', false);
	                    cavity.name = 'Cavity';
                    }

                    function applyImage(layerName, channelIndex, blendSTID, invert) {
	                    var charIDToTypeIDArray = ['Rd  ', 'Grn ', 'Bl  ', 'RGB '];
	
	                    var m_Dsc01 = new ActionDescriptor();
	                    var m_Dsc02 = new ActionDescriptor();
	                    var m_Ref01 = new ActionReference();
	                    m_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID(charIDToTypeIDArray[channelIndex]) );
	                    m_Ref01.putName( charIDToTypeID( 'Lyr ' ), layerName );
	                    m_Dsc02.putReference( charIDToTypeID( 'T   ' ), m_Ref01 );
	                    m_Dsc02.putBoolean( charIDToTypeID( 'Invr' ), invert );
	                    m_Dsc02.putEnumerated( charIDToTypeID( 'Clcl' ), charIDToTypeID( 'Clcn' ), stringIDToTypeID( blendSTID ) );
	                    m_Dsc01.putObject( charIDToTypeID( 'With' ), charIDToTypeID( 'Clcl' ), m_Dsc02 );
	
	                    try {
		                    executeAction( charIDToTypeID( 'AppI' ), m_Dsc01, DialogModes.NO );
	                    } catch(e) {}
                    }

                    function selectChannel(charID) {
	                    var m_Dsc01 = new ActionDescriptor();
	                    var m_Ref01 = new ActionReference();
	                    m_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID( charID ) );
	                    m_Dsc01.putReference( charIDToTypeID( 'null' ), m_Ref01 );
	
	                    try {
		                    executeAction( charIDToTypeID( 'slct' ), m_Dsc01, DialogModes.NO );
	                    } catch(e) {}
                    }

                    function emboss(angle, height, amount) {
	                    var m_Dsc01 = new ActionDescriptor();
	                    m_Dsc01.putInteger( charIDToTypeID( 'Angl' ), angle );
	                    m_Dsc01.putInteger( charIDToTypeID( 'Hght' ), height );
	                    m_Dsc01.putInteger( charIDToTypeID( 'Amnt' ), amount );
	
	                    try {
		                    executeAction( charIDToTypeID( 'Embs' ), m_Dsc01, DialogModes.NO );
	                    } catch(e) {}
                    }

                    function DuplicateToNewDocument(document, name, merged) {
	                    var dsc1 = new ActionDescriptor();
	                    var ref1 = new ActionReference();
	                    ref1.putEnumerated( stringIDToTypeID( 'document' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( document ) );
	                    dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                    dsc1.putString( stringIDToTypeID( 'name' ), name );
	                    dsc1.putBoolean( stringIDToTypeID( 'merged' ), merged );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		                    return true;
	                    } catch(e) {
		                    return false;
	                    }
                    }

                    normalToCavity();
                ";

            // Runs the script through DoJavaScript on App. The first read of App here fetches the
            // wrapper's application object and stores it in m_App.
            App.DoJavaScript(js, null, null);
        }
        /// <summary>
        /// Reads the wrapper's App on first access and reuses it afterwards. If the wrapper gives
        /// null, the lookup repeats on the next read.
        /// </summary>
        private dynamic App
        {
            get
            {
                if (m_App == null)
                {
                    m_App = UILibrary.EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }
    }
}
