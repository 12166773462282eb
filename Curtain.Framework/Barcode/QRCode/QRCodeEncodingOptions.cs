/*
 * Gathers the QR encoding choices. They start as UTF-8 text, ECI disabled and error-correction
 * level H.
 */
using System;

namespace Curtain.Framework.Barcode.QRCode
{
    [Serializable]
    public class QRCodeEncodingOptions
    {
        public const string Default_CharacterSet = "UTF-8";
        
        public const bool Default_DisableECI = true;
        
        public const QRECLevel Default_ECLevel = QRECLevel.H;

        public QRCodeEncodingOptions()
        {
            CharacterSet=Default_CharacterSet;
            DisableECI = Default_DisableECI;
            ECLevel = Default_ECLevel;
        }
        
        public string CharacterSet { get; set; }

        public bool DisableECI { get; set; }

        public QRECLevel ECLevel { get; set; }

        /// <summary>
        /// Null means no version was chosen; the constructor gives this no default.
        /// </summary>
        public int? Version { get; set; }
    }
}
