/*
 * Lists the page keys that INavigationService.NavigateTo takes to choose which page to show.
 */
namespace JaldeRia.Enums
{
    public enum AppPages
    {
        MainPage,
        LoginPage,
        DashboardPage,
        ComunicadosPage,
        CarteiraPage,
        Aulas,
        Financeiro,
        Boletim,
        NotasParciais,
        Notas,
        EstouChegando,
        CanalComunicacao,
        CanalGrupo,
        CanalMensagem,
        Pedagogico
    }
}
