// Stand-in for BarcodeScanner.XF (namespace GoogleVisionBarCodeScanner): the phone's camera view, which the
// device host's camera feeds while scanning is on; a detection turns scanning off until the app sets it again.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GoogleVisionBarCodeScanner
{
    [Flags]
    public enum BarcodeFormats { QRCode = 256 }

    public class BarcodeResult
    {
        public string DisplayValue { get; set; }
    }

    public class OnDetectedEventArg : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; set; }
    }

    public static class Methods
    {
        internal static bool IsScanning;

        public static Task<bool> AskForRequiredPermission() => Task.FromResult(true);

        /* the device host's camera reads QR codes only */
        public static void SetSupportBarcodeFormat(BarcodeFormats formats) { }

        public static void SetIsScanning(bool isScanning) => IsScanning = isScanning;
    }

    public class CameraView : View
    {
        private bool defaultTorchOn;

        public event EventHandler<OnDetectedEventArg> OnDetected;

        public bool DefaultTorchOn
        {
            get => defaultTorchOn;
            set
            {
                if (defaultTorchOn != value)
                    Console.WriteLine("[torch] " + (value ? "on" : "off"));
                defaultTorchOn = value;
            }
        }

        /* the camera sees a QR code */
        public void See(string code)
        {
            if (!Methods.IsScanning)
                return;
            Methods.SetIsScanning(false);
            OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = new List<BarcodeResult> { new BarcodeResult { DisplayValue = code } } });
        }
    }
}
