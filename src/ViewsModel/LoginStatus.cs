/*
 * Keeps one static connection-error flag, set through SaveErroConexao and read through
 * ErroConexao.
 */
namespace JaldeRia.ViewsModel
{
    public class LoginStatus
    {
        static bool _ErroConexao;

        public static bool ErroConexao { get { return _ErroConexao; } }

        public static void SaveErroConexao(bool erro)
        {
            _ErroConexao = erro;
        }
    }
}
