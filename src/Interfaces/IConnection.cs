/*
 * Declares two parameterless void members, ValidarInternet and CloseApplication, for implementers
 * to provide.
 */
namespace JaldeRia.Interfaces
{
    public interface IConnection
    {
        void ValidarInternet();
        void CloseApplication();
    }
}
