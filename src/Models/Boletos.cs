/*
 * Payment slip listed in the timeline's boletosAVencer list; every field is text.
 */
namespace JaldeRia.Models
{
    public class Boletos
    {
        public string linhaDigitavel { get; set; }
        public string vencimento { get; set; }
        public string tipo { get; set; }
        public string valor { get; set; }
    }
}
