/*
 * Reply that carries only the tokenValido flag.
 */
namespace JaldeRia.Models
{
    public class GPSModel
    {
        public bool tokenValido { get; set; }
    }
}
