// Stand-in for ZXing.Net.Mobile's camera scanner (a device): Scan returns the code that the host holds
// for the camera, once, and nothing when it holds none.
using System.Threading.Tasks;

namespace ZXing
{
    public class Result
    {
        public Result(string text) { Text = text; }
        public string Text { get; }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static void Initialize(Android.App.Application app) { }

        public Task<Result> Scan()
        {
            string code = StandIn.Device.CameraCode;
            StandIn.Device.CameraCode = null;
            return Task.FromResult(code == null ? null : new Result(code));
        }
    }
}
