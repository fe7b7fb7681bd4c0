using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Models.Chat;
using JaldeRia.Views;
using JaldeRia.Views.Chat;
using SQLite;
using System.Linq;
using Xamarin.Forms;

namespace JaldeRia.Data
{
    /// <summary>
    /// Local SQLite store for the login, the school and the channels.
    /// </summary>
    public class Database
    {
        private SQLiteConnection database;
        static object locker = new object();

        /// <summary>
        /// Each instance opens a connection from the platform service and creates the three tables,
        /// which SQLite-net skips when they already exist.
        /// </summary>
        public Database()
        {
            database =  DependencyService.Get<ISQLite>().GetConnection();
            

            database.CreateTable<LoginModel>();
            database.CreateTable<ColegioModel>();
            database.CreateTable<CanalModel>();
        }

        /// <summary>
        /// Excluir Banco de dados
        /// </summary>
        public void DropDatabase()
        {
            database.DropTable<LoginModel>();
            database.DropTable<ColegioModel>();
            database.DropTable<CanalModel>();
        }

        #region Canais

        

        /// <summary>
        /// Buscar Canais
        /// </summary>
        public void getCanais()
        {
            CanalComunicacao.canaisLocal = database.Table<CanalModel>().ToList();
        }

        /// <summary>
        /// Save Canais
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int SaveCanais(CanalModel item)
        {
            return  database.InsertOrReplace(item); 

        }

        /// <summary>
        /// Atualizar Canais
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int UpdateCanais(CanalModel item)
        {
            return database.Update(item);
        }

        #endregion

        #region Usuario


        /// <summary>
        /// Buscar Usuario
        /// </summary>
        public void GetUser()
        {
            Login.UsuarioLocal = database.Table<LoginModel>().FirstOrDefault();
            
        }

        /// <summary>
        /// Save Usuario
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int SaveUser(LoginModel item)
        {
            return database.Insert(item);
        }

        /// <summary>
        /// Atualizar Usuario
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int UpdateUser(LoginModel item)
        {
            return database.Update(item);
        }


        /// <summary>
        /// Excluir Usuario
        /// </summary>
        /// <returns></returns>
        public int DeleteUser()
        {
            lock (locker)
            {
                GetUser();

                if (Login.UsuarioLocal != null)
                {
                    return database.Delete<LoginModel>(Login.UsuarioLocal.token);
                }
                else
                {
                    return 0;
                }
               
            }


        }

        #endregion

        #region Colegio


        /// <summary>
        /// Buscar Colegio
        /// </summary>
        public ColegioModel GetColegio()
        {
            return database.Table<ColegioModel>().FirstOrDefault();
        }

        /// <summary>
        /// Save colegio
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int SaveColegio(ColegioModel item)
        {
            return database.Insert(item);
        }

        /// <summary>
        /// Atualizar Colegio
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int UpdateColegio(ColegioModel item)
        {

            // With no stored school there is nothing to delete and the new one is only inserted.
            ColegioModel colegioModel = GetColegio();

            if (colegioModel != null)
                database.Delete<ColegioModel>(colegioModel.Escola);

            return database.Insert(item);
        }


        #endregion

    }
}
