/*
 * Declares one member, Copiar, which receives the selected text as a string.
 */
namespace JaldeRia.Interfaces
{
    public interface IClipBoard
    {
        void Copiar(string selectedText);
    }
}
