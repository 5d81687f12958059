// Stand-in for the MessagingToolkit QR-code encoder: hands the encoding on to the QRCoder package.
using System.Drawing;
using QRCoder;

namespace MessagingToolkit.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }
        public enum ERROR_CORRECTION { L, M, Q, H }

        public Color QRCodeBackgroundColor { get; set; } = Color.White;
        public Color QRCodeForegroundColor { get; set; } = Color.Black;
        public string CharacterSet { get; set; } = "UTF-8";
        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public int QRCodeScale { get; set; } = 4;
        public int QRCodeVersion { get; set; }
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        /// <summary>
        /// QRCodeEncodeMode is ignored here, while MessagingToolkit encodes in the chosen mode;
        /// QRCoder picks the mode from the content.
        /// </summary>
        public Bitmap Encode(string content)
        {
            var level = (QRCodeGenerator.ECCLevel)System.Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, level, CharacterSet == "UTF-8", false,
                       QRCodeGenerator.EciMode.Default, QRCodeVersion == 0 ? -1 : QRCodeVersion))
                return new QRCoder.QRCode(data).GetGraphic(QRCodeScale, QRCodeForegroundColor, QRCodeBackgroundColor, true);
        }
    }
}

namespace MessagingToolkit.QRCode.Codec.Data
{
    // The add-on imports this namespace but uses none of its types.
    internal static class Unused { }
}
