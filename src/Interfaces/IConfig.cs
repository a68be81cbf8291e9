/*
 * Platform services: the database folder path and closing the app.
 */
namespace bAccessPhone.Interfaces
{
    public interface IConfig
    {
        string DirectorioDB { get; }
        void Close_app();
    }
}
