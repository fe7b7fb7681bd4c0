/*
 * Reply naming one acesso and its permissao and tokenValido flags.
 */
namespace JaldeRia.Models
{
    public class AcessoModel
    {
        public string acesso { get; set; }
        public bool permissao { get; set; }
        public bool tokenValido { get; set; }
    }
}
