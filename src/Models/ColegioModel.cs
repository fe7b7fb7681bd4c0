using SQLite;

namespace JaldeRia.Models
{
    /// <summary>
    /// School record; stored locally (SQLite table keyed by Escola).
    /// </summary>
    public class ColegioModel
    {
        [PrimaryKey]
        public string Escola { get; set; }
        public int estilo { get; set; }
    }
}
