/*
 * Generates and runs a script that sets a three-row channel mixer from the FlipX, FlipY and
 * ReverseRGB settings, and resizes or inspects the app's windows. SetNormalChannels builds the
 * script text with SetNormalChannelsJS and passes it to the wrapper to run. ToggleUICompress keeps
 * the size to restore in the main window's m_Height and m_Width between calls.
 */
using Microsoft.Win32;
using NDO.AmbientOcclusion;
using NDO.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using UILibrary;

namespace NDO
{
    partial class CWindowFunctions
    {
        /// <summary>
        /// Each bool is lowercased so it becomes a JavaScript true/false literal. Every row starts
        /// as identity. A flip negates that row's own channel and adds a 100% constant, so flipX
        /// gives red -100 with constant 100. ReverseRGB swaps the red and blue rows, so flipX plus
        /// reverseRGB puts red -100 and constant 100 in the blue row.
        /// </summary>
        public static string SetNormalChannelsJS(bool reset)
        {
            // With reset, the mixer action runs directly on a custom-preset descriptor. Otherwise
            // a set action targets the adjustment layer named by a single space. The script
            // returns false if the action throws.
            return @"
setChannels(" + Settings.Default.FlipX.ToString().ToLower() + ", " + Settings.Default.FlipY.ToString().ToLower() + ", " + Settings.Default.ReverseRGB.ToString().ToLower() + ", " + reset.ToString().ToLower() + @");

function setChannels(flipX, flipY, reverseRGB, reset) {
	var m_Dsc1 = new ActionDescriptor();
    var m_Dsc2 = new ActionDescriptor();

	if(reset)
    {
        m_Dsc2.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
    }
    else
    {
        var m_Ref1 = new ActionReference();
	    m_Ref1.putName( stringIDToTypeID( 'adjustmentLayer' ), ' ' );
	    m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
    }

    var xR = 100;
    var xB = 0;
    var xC = 0;

    var yG = 100;
    var yC = 0;

    var zR = 0;
    var zB = 100;
    var zC = reset ? 0 : 50;

    if(flipX)
    {
        xR *= -1;
        xC = 100;
    }

    if(flipY)
    {
        yG *= -1;
        yC = 100;
    }

    if(reverseRGB)
    {
        zR = xR;
        zB = 0;
        zC = xC;

        xR = 0;
        xB = 100;
        xC = reset ? 0 : 50;
    }

	var m_Dsc3 = new ActionDescriptor();
	m_Dsc3.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), xR );
	m_Dsc3.putUnitDouble( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'percentUnit' ), xB );
	m_Dsc3.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), xC );
	m_Dsc2.putObject( stringIDToTypeID( 'red' ), stringIDToTypeID( 'channelMatrix' ), m_Dsc3 );


	var m_Dsc4 = new ActionDescriptor();
	m_Dsc4.putUnitDouble( stringIDToTypeID( 'green' ), stringIDToTypeID( 'percentUnit' ), yG );
	m_Dsc4.putUnitDouble( charIDToTypeID( 'Cnst' ), charIDToTypeID( '#Prc' ), yC );
	m_Dsc2.putObject( stringIDToTypeID( 'green' ), stringIDToTypeID( 'channelMatrix' ), m_Dsc4 );


	var m_Dsc5 = new ActionDescriptor();
	m_Dsc5.putUnitDouble( charIDToTypeID( 'Rd  ' ), charIDToTypeID( '#Prc' ), zR );
	m_Dsc5.putUnitDouble( charIDToTypeID( 'Bl  ' ), charIDToTypeID( '#Prc' ), zB );
	m_Dsc5.putUnitDouble( charIDToTypeID( 'Cnst' ), charIDToTypeID( '#Prc' ), zC );
	m_Dsc2.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), m_Dsc5 );


	if(!reset) m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'channelMixer' ), m_Dsc2 );
	
	try {
		reset ? executeAction( stringIDToTypeID( 'channelMixer' ), m_Dsc2, DialogModes.NO ) : executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}
            ";
        }

        public static void SetNormalChannelDefines(bool propagate)
        {
        }

        public static void SetNormalChannels(bool reset)
        {
            // Both callback arguments are null, so the script's true/false result is not read
            // here.
            EvvezoPSWrapper.App.DoJavaScript(SetNormalChannelsJS(reset), null, null);

            // Only a non-reset call goes on to SetNormalChannelDefines.
            if (!reset)
            {
                CWindowFunctions.SetNormalChannelDefines(true);
            }
        }

        public static void ToggleUICompress()
        {
            // The window counts as compressed only when both dimensions equal their minimums. A
            // window at its minimum on just one axis is saved and shrunk instead.
            if (mainWindow.Height == mainWindow.MinHeight && mainWindow.Width == mainWindow.MinWidth)
            {
                // Restoring a remembered minimum would leave the size unchanged, so fixed fallback
                // sizes replace it.
                if (mainWindow.m_Height == mainWindow.MinHeight)
                {
                    mainWindow.m_Height = 362;
                }
                if (mainWindow.m_Width == mainWindow.MinWidth)
                {
                    mainWindow.m_Width = 356;
                }

                mainWindow.Height = mainWindow.m_Height;
                mainWindow.Width = mainWindow.m_Width;
            }
            else
            {
                // The current size is saved before shrinking so that the next call can restore it.
                mainWindow.m_Height = mainWindow.Height;
                mainWindow.m_Width = mainWindow.Width;
                mainWindow.Height = mainWindow.MinHeight;
                mainWindow.Width = mainWindow.MinWidth;
            }
        }

        public static bool IsWindowOpen<T>(string name = "") where T : Window
        {
            // A null or empty name matches any open window of type T. Otherwise Name must match
            // exactly, including case.
            return string.IsNullOrEmpty(name)
               ? Application.Current.Windows.OfType<T>().Any()
               : Application.Current.Windows.OfType<T>().Any(w => w.Name.Equals(name));
        }
    }
}
