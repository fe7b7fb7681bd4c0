/*
 * One assessment of a subject; every field is text, including nota, notaMax, peso and dataAv.
 */
namespace JaldeRia.Models
{
    public class Avaliacao
    {
        public string descricao { get; set; }
        public string nota { get; set; }
        public string notaMax { get; set; }
        public string descricaoAv { get; set; }
        public string peso { get; set; }
        public string dataAv { get; set; }
    }
}
