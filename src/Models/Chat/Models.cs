/*
 * Plain data classes for chat channels, groups, messages, send results, read marks and
 * unread-notification counts, with no behavior of their own. Each class carries a tokenValido flag
 * next to its data. Only CanalModel is marked for SQLite, with idCanal as its primary key.
 */
using System;
using System.Collections.Generic;

namespace JaldeRia.Models.Chat
{
    public class CanalModel
    {
        /// <summary>
        /// idCanal is nullable, so a channel object can exist before it has an id.
        /// </summary>
        [SQLite.PrimaryKey]
        public int? idCanal { get; set; }
        public string nomeCanal { get; set; }
        public string Tipo { get; set; }
        public Boolean Acesso { get; set; }
        public Boolean Enviar { get; set; }
        public Boolean grupoOrigem { get; set; }
        public Boolean grupoDestino { get; set; }
        public Boolean Turma { get; set; }
        public int Qtd { get; set; }
        public Boolean tokenValido { get; set; }
    }

    public class GrupoModel
    {
        public int? idCanal { get; set; }
        public int codigo { get; set; }        
        public int idUsuario { get; set; }
        public string Nome { get; set; }
        public string NomeDisciplinas { get; set; }
        public string IMG { get; set; }
        public int Qtd { get; set; }
        public Boolean tokenValido { get; set; }
    }

    public class MensagemModel
    {
        public int idMensagem { get; set; }
        public int idMensagemDestino { get; set; }
        public bool lido { get; set; }
        /// <summary>
        /// LidoQuando and dataHora are non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime LidoQuando { get; set; }
        public string lidoPor_nome { get; set; }
        public int lido_idUsuario { get; set; }
        public string para_nome { get; set; }
        public int para_idUsuario { get; set; }
        public string de_nome { get; set; }
        public int de_idUsuario { get; set; }
        public int Codigo { get; set; }        
        public Boolean msgAnterior { get; set; }                
        public DateTime dataHora { get; set; }
        public string mensagem { get; set; }
        public string codigoOrigem { get; set; }
        public string codigoDestino { get; set; }
        public string img { get; set; }
        public Boolean tokenValido { get; set; }
    }

    /// <summary>
    /// Bundles a list of strings with a ResultadoMensagem so that one object carries both.
    /// </summary>
    public class MensagemRetornoModel
    {
        public List<string> lista { get; set; }
        public ResultadoMensagem resultado { get; set; }
    }

    public class ResultadoMensagem
    {
        public string id { get; set; }

        public string mensagem { get; set; }

        public bool retorno { get; set; }
        public Boolean tokenValido { get; set; }
    }

    /// <summary>
    /// Has the same four members as ResultadoMensagem (id, mensagem, retorno, tokenValido) but is a
    /// separate type, so an object of one cannot be assigned to the other.
    /// </summary>
    public class GravarLidoModel
    {
        public string id { get; set; }

        public string mensagem { get; set; }

        public bool retorno { get; set; }
        public Boolean tokenValido { get; set; }
    }

    public class NotificacoesModel
    {
        /// <summary>
        /// totalNaoLidas and existe are set independently; nothing here keeps existe in step with a
        /// nonzero count.
        /// </summary>
        public int totalNaoLidas { get; set; }

        public bool existe { get; set; }
        public Boolean tokenValido { get; set; }
    }
    

}
