/*
 * Named location (nomePortaria) with latitude and longitude as doubles, plus tokenValido.
 */
namespace JaldeRia.Models
{
    public class LocalizacaoColegioModel
    {
        public string nomePortaria { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public bool tokenValido { get; set; }
    }
}
