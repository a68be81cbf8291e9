/*
 * Registered with DependencyService as the IQrScanningService. It opens the ZXing camera scanner
 * and returns the text read, or null when no result comes back.
 */
using System.Threading.Tasks;
using bAccessPhone.Services;

[assembly: Xamarin.Forms.Dependency(typeof(bAccessPhone.Droid.QrScanningService))]
namespace bAccessPhone.Droid
{
    public class QrScanningService : IQrScanningService
    {
        public async Task<string> ScanAsync()
        {
            var scanner = new ZXing.Mobile.MobileBarcodeScanner();
            var result = await scanner.Scan();
            return result?.Text;
        }
    }
}
