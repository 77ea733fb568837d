/*
 * Generates a cavity image by running an action script in the host image editor. The script is
 * built as one string. It duplicates the first open document, merged, into a new document named
 * 'Cavity'. It then embosses the red channel at angle 0 and the green channel at angle 90. Next it
 * applies the layer's red channel back onto itself with an overlay blend, then applies its green
 * channel onto the composite with a normal blend, and finally names the layer 'Cavity'. Creating a
 * CavityObject runs the whole sequence at once, and the script goes to a shared runner rather than
 * through the App object.
 */
using System.Windows;
using System.Windows.Forms;

namespace NDO.Cavity
{
    class CavityObject
    {
        /// <summary>
        /// Cached application handle; it stays null until App is first read.
        /// </summary>
        private dynamic m_App = null;
        public CavityObject()
        {
            // The constructor does all the work, so each new instance makes one more duplicate
            // document with its own cavity pass.
            NormalToCavity();
        }

        public void NormalToCavity()
        {
            // Every helper in the script wraps executeAction in try/catch and drops the error, so
            // later steps still run after one fails. applyImage picks its channel through
            // charIDToTypeIDArray: index 0 gives 'Rd  ', 1 gives 'Grn ' and 3 gives 'RGB '. An
            // index of 4 or more reads undefined. The text from
            // CWindowFunctions.SetNormalChannelsJS(true) is spliced in just after the layer is
            // captured, so it must be script statements that fit inside normalToCavity.
            string js = @"
                    function normalToCavity() {
                        DuplicateToNewDocument('first', 'Cavity', true);
                        (activeDocument.artLayers.add()).remove();
	                    var cavity = activeDocument.activeLayer;" 
	                    + CWindowFunctions.SetNormalChannelsJS(true) + @"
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
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", js, true, true, true, "Generating Cavity...", 30);
        }
        /// <summary>
        /// Reads the wrapper's App on first access and keeps it in m_App for later reads. If the
        /// wrapper gives null, the lookup repeats on the next read.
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
