// Stands in for ZXing.Net.Mobile.Forms: ZXingBarcodeImageView, an Image showing a barcode.
// Setting BarcodeValue (or BarcodeFormat/BarcodeOptions) encodes it with ZXing.Net; the pixels are
// wrapped in a BMP container and put into Source as a stream.
using System.IO;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(
            nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Regenerate);

        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(
            nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null, propertyChanged: Regenerate);

        // Exists from construction: the pages set its Width/Height/Margin before BarcodeValue.
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(
            nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), null, propertyChanged: Regenerate,
            defaultValueCreator: b => new EncodingOptions());

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        static void Regenerate(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            if (string.IsNullOrEmpty(view.BarcodeValue))
            {
                view.Source = null;
                return;
            }
            var writer = new BarcodeWriterPixelData { Format = view.BarcodeFormat, Options = view.BarcodeOptions };
            var bitmap = ToBmp(writer.Write(view.BarcodeValue));
            view.Source = ImageSource.FromStream(() => new MemoryStream(bitmap));
        }

        // A 32-bit top-down BMP: 14-byte file header, 40-byte info header, then the BGRA pixels.
        static byte[] ToBmp(PixelData data)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write((byte)'B'); w.Write((byte)'M');
            w.Write(54 + data.Pixels.Length); w.Write(0); w.Write(54);
            w.Write(40); w.Write(data.Width); w.Write(-data.Height);
            w.Write((short)1); w.Write((short)32); w.Write(0); w.Write(data.Pixels.Length);
            w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
            w.Write(data.Pixels);
            w.Flush();
            return stream.ToArray();
        }
    }
}
