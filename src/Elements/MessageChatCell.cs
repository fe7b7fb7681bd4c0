/*
 * An empty list cell whose constructor sets no view and no bindings.
 */
using Xamarin.Forms;


using JaldeRia.Elements;


namespace JaldeRia.Elements
{
    public class MessageChatCell : ViewCell
    {
        public MessageChatCell()
        {
        }
    }
}
