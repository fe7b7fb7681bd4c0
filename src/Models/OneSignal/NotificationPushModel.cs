/*
 * Pairs a page string with one message record, and that record's class can also be stored as an
 * SQLite table row.
 */
using SQLite;
namespace JaldeRia.Models.OneSignal
{
    public class NotificationPushModel
    {
        public string page { get; set; }
        public PushMensagensModel mensagens { get; set; }
    }
    public class PushMensagensModel
    {
        /// <summary>
        /// As the SQLite primary key, idNotificacao allows at most one row per value in a table
        /// built from this class.
        /// </summary>
        [PrimaryKey]
        public string idNotificacao { get; set; }
        public int idCanalDestino { get; set; }
        public string tipoOrigem { get; set; }
        public string nomeDestino { get; set; }
        public bool grupoDestino { get; set; }
        public bool envioDestino { get; set; }
        public int idOrigem { get; set; }
        public int codigoDestino { get; set; }
        public int idUsuarioDestino { get; set; }
    }
}
