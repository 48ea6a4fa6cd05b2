// Stand-in for ZXing.Net.Mobile and ZXing.Net.Mobile.Forms: the tablet's scanner view, which the device host's
// camera feeds, and the barcode image of the result. Result, BarcodeFormat and EncodingOptions are ZXing.Net's own.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool UseFrontCameraIfAvailable { get; set; }
        public bool TryHarder { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public bool DisableAutofocus { get; set; }
        public bool TryInverted { get; set; }
        public bool AutoRotate { get; set; }
        public bool UseNativeScanning { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        private bool isTorchOn;

        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; }
        /// <summary>
        /// Options are never read here, so a seen code is reported as QR_CODE whatever
        /// PossibleFormats holds; ZXing.Net.Mobile decodes only the listed formats.
        /// </summary>
        public MobileBarcodeScanningOptions Options { get; set; }

        public bool IsTorchOn
        {
            get => isTorchOn;
            set
            {
                if (isTorchOn != value)
                    Console.WriteLine("[torch] " + (value ? "on" : "off"));
                isTorchOn = value;
            }
        }

        /* the camera sees a QR code */
        public void See(string code)
        {
            if (IsScanning && IsAnalyzing)
                OnScanResult?.Invoke(new Result(code, null, null, BarcodeFormat.QR_CODE));
        }
    }

    public class ZXingBarcodeImageView : View
    {
        public string BarcodeValue { get; set; }
        public BarcodeFormat BarcodeFormat { get; set; }
        public EncodingOptions BarcodeOptions { get; set; } = new EncodingOptions();
    }
}
