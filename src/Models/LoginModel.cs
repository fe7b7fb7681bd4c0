using SQLite;

namespace JaldeRia.Models
{
    /// <summary>
    /// Login reply; also the locally stored session (SQLite table keyed by token).
    /// </summary>
    public class LoginModel
    {
        [PrimaryKey]
        public string token { get; set; }
        public bool autenticado { get; set; }
        public int idUsuario { get; set; }
        public string numeroCel { get; set; }
        public string nome { get; set; }
        public string login { get; set; }
        public string escola { get; set; }
        public string logotipoEscola { get; set; }
        public int estiloCSSEscola { get; set; }
        public string playerID { get; set; }
        public bool menuFinanceiro { get; set; }
        public bool menuTransito { get; set; }
    }
}
