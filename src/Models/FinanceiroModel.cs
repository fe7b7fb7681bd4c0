namespace JaldeRia.Models
{
    /// <summary>
    /// A payment slip; situacao is "PG" (paid), "AV" (due later) or anything else (open).
    /// </summary>
    public class FinanceiroModel
    {
        public string situacao { get; set; }
        public string tipo { get; set; }
        public string vencimento { get; set; }
        public string valor { get; set; }
        public string linhaDigitavel { get; set; }
        public bool tokenValido { get; set; }
    }
}
