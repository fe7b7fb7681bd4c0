using System.Collections.Generic;

namespace JaldeRia.Models
{
    /// <summary>
    /// One themed element of the school's layout and its CSS properties.
    /// </summary>
    public class CSSModel
    {
        public string Elemento { get; set; }
        public List<CSSPropriedadeModel> Propriedades { get; set; }
    }

    public class CSSPropriedadeModel
    {
        public string NomePropriedade { get; set; }
        public string ValorPropriedade { get; set; }
    }
}
