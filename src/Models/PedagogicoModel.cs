namespace JaldeRia.Models
{
    /// <summary>
    /// Same reply as AcessoModel; acesso is relabelled in place for the Pedagogico list.
    /// </summary>
    public class PedagogicoModel
    {
        public string acesso { get; set; }
        public bool permissao { get; set; }
        public bool tokenValido { get; set; }
    }
}
