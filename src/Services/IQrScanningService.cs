/*
 * Asynchronous camera scan that yields the text read.
 */
using System.Threading.Tasks;

namespace bAccessPhone.Services
{
    public interface IQrScanningService
    {
        Task<string> ScanAsync();
    }
}
