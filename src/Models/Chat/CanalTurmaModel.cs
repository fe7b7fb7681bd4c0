/*
 * An empty chat model with only a parameterless constructor.
 */
namespace JaldeRia.Models.Chat
{
    public class CanalTurmaModel
    {
        public CanalTurmaModel()
        {
        }
    }
}
