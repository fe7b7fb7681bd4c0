// Stands in for the school's servers that the app's src/API classes call, so the app can run without them:
//   student API        APIInformation.UrlAcessoEducacionalWeb = http://127.0.0.1:PORT/WebAPI/
//   school and theme   UrlAcessoUnaEducacao = http://127.0.0.1:PORT/apicss (the school call .../api/colegio/BuscarEscola/{escola} is answered under any prefix)
//   logos              UrlAcessoLogotipo = http://127.0.0.1:PORT/logoescola/
//   day's activities   UrlCareAtividades = http://127.0.0.1:PORT/care/atividades?
// and the record pages the data links to (/paginas/{comunicado|ocorrencia|salavirtual|destaque|atividade}/{codigo}).
// Written from what the client sends and reads (shared/ref/server-api.md). Replies are computed from data.json
// (days counted back from the start day) plus the state calls change while it runs (tokens, messages, read marks,
// guardian positions, push ids). Start: dotnet run --project stubs/Server  (port: JALDERIA_PORT, default 5080, or --urls).
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("JALDERIA_PORT") ?? "5080"));
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var api = new Api(JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
    new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true }));
app.Run(async ctx =>
{
    // Repeated slashes collapse, case is ignored and a trailing "/json" is optional.
    var path = Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/").TrimEnd('/').ToLowerInvariant();
    if (path.EndsWith("/json")) path = path[..^5];
    var req = new Req(ctx.Request.QueryString.Value ?? "", $"{ctx.Request.Scheme}://{ctx.Request.Host}",
        ctx.Request.Headers.ContainsKey("API_KEYUNAEducacao"));
    Reply r;
    lock (api) r = api.Handle(path, req);
    ctx.Response.StatusCode = r.Status;
    ctx.Response.ContentType = r.Type;
    await ctx.Response.Body.WriteAsync(r.Body);
});
app.Run();

record Reply(int Status, string Type, byte[] Body);

// The query as the client sends it: values unencoded, keys in any case, bare flags such as "JSON".
class Req
{
    public readonly string Raw, Host; public readonly bool Key;
    readonly Dictionary<string, string> q = new(StringComparer.OrdinalIgnoreCase);
    public Req(string raw, string host, bool key)
    {
        Raw = raw.TrimStart('?'); Host = host; Key = key;
        foreach (var part in Raw.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = part.IndexOf('=');
            q.TryAdd(Un(i < 0 ? part : part[..i]), i < 0 ? "" : Un(part[(i + 1)..]));
        }
    }
    public string this[string k] => q.TryGetValue(k, out var v) ? v : null;
    // A free-text value ("&" or "=" inside it split the query) taken whole: from "key=" up to "&next=" or the end.
    public string Whole(string key, string next)
    {
        var m = Regex.Match(Raw, $"(?:^|&){key}=(.*)" + (next == null ? "$" : $"&{next}="), RegexOptions.IgnoreCase);
        return m.Success ? Un(m.Groups[1].Value) : this[key];
    }
    static string Un(string s) { try { return Uri.UnescapeDataString(s); } catch { return s; } }
}

class Data
{
    public Escola escola; public Dictionary<string, Dictionary<string, Dictionary<string, string>>> temas;
    public List<Usuario> usuarios; public List<Aluno> alunos;
    public List<Item> comunicados, ocorrencias, aulas, faltas, salaVirtual, boletos, destaques, atividades;
    public List<Fase> fases; public List<Avaliacao> avaliacoes; public Dictionary<string, Dictionary<string, List<string>>> notas;
    public List<Canal> canais; public List<Contato> contatos; public List<Item> mensagens;
}
class Escola { public string codigo, nome; public int estilo; public Portaria portaria; }
class Portaria { public string nome; public double latitude, longitude; }
class Usuario { public string login, senha, nome, numeroCel; public int idUsuario; public List<string> alunos; }
class Aluno { public string codigo, nome, etapa, curso, turma; public Dictionary<string, bool> acessos; }
class Item
{
    public string codigo, aluno, titulo, texto, disciplina, conteudo, tarefa, faltas, tipo, valor, situacao, linhaDigitavel, hora, etapa, obsAluno, de, para;
    public int dia, prazo, ordem, canal; public bool lido;
}
class Fase { public string fase, descricao; public int dia; }
class Avaliacao { public string sigla, descricao, max; public int peso; }
class Canal { public int idCanal; public string nomeCanal, Tipo; public bool Enviar, grupoDestino, Turma; public List<string> alunos; }
class Contato { public int codigo, idUsuario; public string Nome, disciplinas; public List<int> canais; }
class Msg { public int id, canal; public string de, deNome, texto; public DateTime quando; public List<Dest> para; }
class Dest { public int id; public string codigo; public bool lido; public DateTime quando; }

class Api
{
    const int UltimaDias = 7, ChegandoMinutos = 30;
    static readonly CultureInfo Br = new("pt-BR"), Inv = CultureInfo.InvariantCulture;
    static readonly StringComparison Ic = StringComparison.OrdinalIgnoreCase;
    static readonly JsonSerializerOptions Js = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
    static readonly DateTime Hoje = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
    static DateTime Agora { get { var n = DateTime.Now; return DateTime.SpecifyKind(n.AddTicks(-(n.Ticks % TimeSpan.TicksPerSecond)), DateTimeKind.Unspecified); } }
    static DateTime Dia(int d) => Hoje.AddDays(-d);
    static string Fmt(DateTime d) => d.ToString("dd/MM/yyyy", Inv);
    static string Nota(decimal n) => n.ToString("0.0", Br);
    static readonly object[] Invalido = { new { tokenValido = false } };

    readonly Data D;
    readonly Dictionary<string, Usuario> tokens = new();
    readonly List<Msg> msgs = new();
    readonly Dictionary<string, string> players = new();
    readonly Dictionary<string, (string por, double lat, double lon, string situacao, DateTime quando)> chegando = new();
    int lastMsg, lastDest;

    public Api(Data d)
    {
        D = d;
        foreach (var m in d.mensagens)
            Enviar(Canal(m.canal), m.de, Guardiao(m.de)?.nome ?? Nome(m.de), m.para, m.texto, Dia(m.dia).Add(TimeSpan.Parse(m.hora, Inv)), m.lido);
    }

    public Reply Handle(string path, Req q)
    {
        Match m;
        if (path.StartsWith("/webapi/")) return Edu(path[8..], q);
        if ((m = Regex.Match(path, "/api/colegio/buscarescola/([^/]+)$")).Success)
            return !q.Key ? Status(401) : Same(m.Groups[1].Value, D.escola.codigo)
                ? Json(new { Escola = D.escola.codigo, D.escola.nome, D.escola.estilo }) : Status(404);
        if ((m = Regex.Match(path, "^/apicss/api/css/buscarcss/(\\d+)$")).Success)
            return !q.Key ? Status(401) : Json((D.temas.GetValueOrDefault(m.Groups[1].Value) ?? new()).Select(e => new
            { Elemento = e.Key, Propriedades = e.Value.Select(p => new { NomePropriedade = p.Key, ValorPropriedade = p.Value }) }));
        if (path == "/logoescola/back_" + D.escola.codigo.ToLowerInvariant() + ".png" || Regex.IsMatch(path, "^/foto/[^/]+\\.png$"))
            return new Reply(200, "image/png", Png);
        if ((m = Regex.Match(path, "^/paginas/(comunicado|ocorrencia|salavirtual|destaque|atividade)/([^/]+)$")).Success)
            return Pagina(m.Groups[1].Value, m.Groups[2].Value);
        if (path == "/care/atividades") return CarePagina(q);
        if (path == "/portaria") return PortariaPagina();
        return Status(404);
    }

    Reply Edu(string p, Req q) => p switch
    {
        "acess/login" => Json(Login(q)),
        "aluno/lista" => Json(User(q) is { } u ? u.alunos.Select(c => Aluno(c)).Select(a => (object)new
            { a.codigo, a.nome, foto = $"{q.Host}/foto/{a.codigo}.png", a.etapa, a.curso, a.turma, tokenValido = true }) : Invalido),
        "aluno/acessos" => Json(User(q) is { } u ? (object)(Student(u, q["codigo"])?.acessos
            .Select(x => new { acesso = x.Key, permissao = x.Value, tokenValido = true }) ?? Enumerable.Empty<object>()) : Invalido),
        "aluno/timeline" => Json(Timeline(q)),
        "aluno/aulas" => Json(Lista(q, D.faltas, Falta, new { faltas = "", tokenValido = true })),
        "aluno/ocorrencias" => Json(Lista(q, D.ocorrencias, x => Oco(x, q.Host), new { codigo = (string)null, titulo = "", tokenValido = true })),
        "aluno/comunicados" => Json(Lista(q, D.comunicados, x => Com(x, q.Host), new { codigo = (string)null, titulo = "", tokenValido = true })),
        "aluno/financeiro" => Json(User(q) is { } u ? D.boletos.Where(b => b.aluno == Student(u, q["codigo"])?.codigo)
            .OrderByDescending(b => b.dia).Select(Boleto) : Invalido),
        "aluno/boletim" => Json(Boletim(q, false)),
        "aluno/notasparciais" => Json(Boletim(q, true)),
        "aluno/salavirtualconteudo" => Json(Conteudo(q)),
        "aluno/listardisciplinasaluno" => Json(User(q) is { } u ? (object)new { tokenValido = true, disciplinas = Disciplinas(Student(u, q["codigo"])?.codigo)
            .Select((d, i) => new { codigo = i + 1, descricao = d }) } : new { tokenValido = false, disciplinas = (object)null }),
        "atividades/listartimeline" => Json(AtividadesLista(q)),
        "aluno/destaques" => Json(Destaques(q)),
        "mensagensnovo/listarcanaisacesso" => Json(Canais(q)),
        "mensagensnovo/listardestino" => Json(Destinos(q)),
        "mensagensnovo/listarmensagens" => Json(Mensagens(q)),
        "mensagensnovo/gravarlido" => Json(GravarLido(q)),
        "mensagensnovo/gravarmensagem" => Json(GravarMensagem(q)),
        "mensagensnovo/listarnotificacoes" => Json(new[] { User(q) is { } u
            ? new { totalNaoLidas = u.login == q["codigo"] ? Rows().Count(r => !r.lido && u.alunos.Contains(r.codigo)) : 0, tokenValido = true }
            : new { totalNaoLidas = 0, tokenValido = false } }),
        "portaria/localizacaogravar" => Json(LocalizacaoGravar(q)),
        "aluno/obterlocalizacaocolegio" => Json(User(q) == null ? (object)new { tokenValido = false }
            : new { nomePortaria = D.escola.portaria.nome, D.escola.portaria.latitude, D.escola.portaria.longitude, tokenValido = true }),
        "aluno/gravarplayerid" => Json(GravarPlayerId(q)),
        _ => Status(404),
    };

    // ---- sign-in, identity and filters ----
    object Login(Req q)
    {
        var u = D.usuarios.FirstOrDefault(x => Same(x.login, q["login"]));
        if (u == null || u.senha != q.Whole("senha", null) || !Same(q["escola"], D.escola.codigo)) return new { autenticado = false };
        var token = "tk" + Guid.NewGuid().ToString("N");
        tokens[token] = u;
        return new { autenticado = true, token, u.idUsuario, u.numeroCel, u.nome };
    }
    // A token is bound to its user and to the school; a call naming another school does not resolve.
    Usuario User(Req q) => tokens.GetValueOrDefault(q["token"] ?? "") is { } u && (q["escola"] == null || Same(q["escola"], D.escola.codigo)) ? u : null;
    Aluno Student(Usuario u, string codigo) => u != null && u.alunos.Contains(codigo) ? Aluno(codigo) : null;
    Aluno Aluno(string codigo) => D.alunos.FirstOrDefault(a => a.codigo == codigo);
    static bool Same(string a, string b) => string.Equals(a, b, Ic);
    // "ultima": the last week up to today plus anything dated ahead; empty: every day; a date (yyyy-M-d or MM/dd/yyyy): that day.
    static Func<int, bool> Dias(string data)
    {
        if (string.IsNullOrEmpty(data)) return _ => true;
        if (Same(data, "ultima")) return d => d < UltimaDias;
        var day = ParseDia(data);
        return d => Dia(d) == day;
    }
    static DateTime? ParseDia(string s) => DateTime.TryParseExact(s, new[] { "yyyy-M-d", "M/d/yyyy", "yyyy-M-dTHH:mm:ss" }, Inv, DateTimeStyles.None, out var d) ? d.Date : null;

    // ---- records as the client reads them ----
    object Com(Item c, string host) => new { c.codigo, c.titulo, c.texto, data = Fmt(Dia(c.dia)), dataDateTime = Dia(c.dia), url = $"{host}/paginas/comunicado/{c.codigo}", tokenValido = true };
    object Oco(Item o, string host) => new { o.codigo, o.titulo, o.texto, data = Fmt(Dia(o.dia)), dataDateTime = Dia(o.dia), lida = o.lido, url = $"{host}/paginas/ocorrencia/{o.codigo}", tokenValido = true };
    object Sala(Item s, string host) => new { s.codigo, nomeDisciplina = s.disciplina, s.titulo, prazo = Fmt(Dia(s.prazo)), prazoDateTime = Dia(s.prazo), dataDateTime = Dia(s.dia), url = $"{host}/paginas/salavirtual/{s.codigo}", tokenValido = true };
    object Aula(Item a) => new { a.disciplina, a.conteudo, a.tarefa, data = Fmt(Dia(a.dia)), dataDateTime = Dia(a.dia), tokenValido = true };
    object Boleto(Item b) => new { b.codigo, b.tipo, b.valor, vencimento = Fmt(Dia(b.dia)), b.situacao, b.linhaDigitavel, tokenValido = true };
    // An absence carries the homework and content of that subject's lesson on the same day.
    object Falta(Item f)
    {
        var aula = D.aulas.FirstOrDefault(a => a.aluno == f.aluno && a.dia == f.dia && a.disciplina == f.disciplina);
        return new { f.disciplina, f.faltas, data = Fmt(Dia(f.dia)), dataDateTime = Dia(f.dia), tarefa = aula?.tarefa ?? "", conteudo = aula?.conteudo ?? "", tokenValido = true };
    }

    // Newest first, paged by qtde/pagina (qtde 0 = all); the placeholder when nothing matches.
    object Lista(Req q, List<Item> itens, Func<Item, object> map, object vazio)
    {
        var u = User(q);
        if (u == null) return Invalido;
        var al = Student(u, q["codigo"])?.codigo;
        int.TryParse(q["qtde"], out var qtde); int.TryParse(q["pagina"], out var pagina);
        var l = itens.Where(x => x.aluno == al).OrderBy(x => x.dia).Skip(qtde > 0 ? qtde * Math.Max(pagina - 1, 0) : 0).Take(qtde > 0 ? qtde : int.MaxValue).Select(map).ToList();
        return l.Count > 0 ? l : new[] { vazio };
    }

    // Home timeline: one entry per day, built from the same records the other lists return.
    object Timeline(Req q)
    {
        var u = User(q);
        var al = Student(u, q["codigo"])?.codigo;
        var f = Dias(q["data"]);
        var dias = D.comunicados.Concat(D.ocorrencias).Concat(D.faltas).Concat(D.aulas).Concat(D.salaVirtual).Concat(D.boletos.Where(b => b.situacao != "PG"))
            .Where(x => x.aluno == al && f(x.dia)).Select(x => x.dia).Distinct().OrderBy(d => d).ToList();
        var l = dias.Select(d => new { Data = Dia(d), TimeLine = new[] { Entrada(al, d, q.Host, true) } }).ToList();
        if (l.Count == 0) l.Add(new { Data = ParseDia(q["data"] ?? "") ?? Hoje, TimeLine = new[] { Entrada(null, 0, q.Host, u != null) } });
        return l;
    }
    object Entrada(string al, int d, string host, bool valido)
    {
        bool No(Item x) => x.aluno == al && x.dia == d;
        var abertos = D.boletos.Count(b => No(b) && b.situacao != "PG" && b.situacao != "AV");
        var com = D.comunicados.Where(No).Select(c => Com(c, host)).ToList();
        return new
        {
            boletosAVencer = D.boletos.Where(b => No(b) && b.situacao == "AV").Select(Boleto).ToList(),
            boletosVencidos = abertos > 0 ? abertos.ToString() : "",
            DisciplinasFatas = string.Join(", ", D.faltas.Where(No).Select(x => $"{x.disciplina} ({x.faltas})")),
            salaVirtual = D.salaVirtual.Where(No).Select(s => Sala(s, host)).ToList(),
            comunicados = com.Count > 0 ? com : new List<object> { new { codigo = (string)null, titulo = "", tokenValido = valido } },
            ocorrencias = D.ocorrencias.Where(No).Select(o => Oco(o, host)).ToList(),
            aulas = string.Join("; ", D.aulas.Where(No).Select(x => $"{x.disciplina}: {x.conteudo}")),
        };
    }

    // Virtual room: per day, the tasks posted and the lessons given.
    object Conteudo(Req q)
    {
        var u = User(q);
        object Dia_(DateTime data, IEnumerable<object> sv, IEnumerable<object> au) => new { Data = data, SVC = new[] { new { salaVirtual = sv.ToList(), aulas = au.ToList() } } };
        if (u == null) return new[] { Dia_(Hoje, new[] { new { tokenValido = false } }, Array.Empty<object>()) };
        var al = Student(u, q["codigo"])?.codigo;
        var f = Dias(q["data"]);
        var l = D.salaVirtual.Concat(D.aulas).Where(x => x.aluno == al && f(x.dia)).Select(x => x.dia).Distinct().OrderBy(d => d)
            .Select(d => Dia_(Dia(d), D.salaVirtual.Where(x => x.aluno == al && x.dia == d).Select(x => Sala(x, q.Host)),
                D.aulas.Where(x => x.aluno == al && x.dia == d).Select(Aula))).ToList();
        return l.Count > 0 ? l : new[] { Dia_(ParseDia(q["data"] ?? "") ?? Hoje, Array.Empty<object>(), Array.Empty<object>()) };
    }

    // Report card (one column per assessment plus the weighted average) or partial grades, for the term asked (fase).
    object Boletim(Req q, bool parciais)
    {
        var u = User(q);
        if (u == null) return new { tokenValido = false, disciplinas = Array.Empty<object>() };
        var al = Student(u, q["codigo"])?.codigo;
        var fase = D.fases.FirstOrDefault(f => f.fase == q["fase"]);
        var fases = D.fases.Select(f => new { f.fase, f.descricao });
        var linhas = fase == null || al == null || !D.notas.TryGetValue(al, out var porDisc) ? new List<(string disc, decimal[] n, decimal media)>()
            : porDisc.Where(x => x.Value.Count >= int.Parse(fase.fase)).Select(x =>
            {
                var n = x.Value[int.Parse(fase.fase) - 1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => decimal.Parse(v, Br)).ToArray();
                var media = n.Zip(D.avaliacoes).Sum(p => p.First * p.Second.peso) / D.avaliacoes.Take(n.Length).Sum(a => a.peso);
                return (disc: x.Key, n, media: Math.Round(media, 1));
            }).ToList();
        if (parciais)
            return new { tokenValido = true, fases, disciplinas = linhas.Select(l => new { descricao = l.disc, nota = Nota(l.media),
                avaliacoes = l.n.Zip(D.avaliacoes, (n, a) => new { descricao = a.sigla, nota = Nota(n), notaMax = a.max, descricaoAv = a.descricao,
                    peso = a.peso.ToString(), dataAv = Fmt(Dia(fase.dia - 7 * D.avaliacoes.IndexOf(a))) }) }) };
        return new { tokenValido = true, fases, componentes = D.avaliacoes.Select(a => new { componente = a.sigla }).Append(new { componente = "Média" }),
            disciplinas = linhas.Select(l => new { descricao = l.disc, valores = l.n.Append(l.media).Select(n => new { valor = Nota(n) }) }) };
    }
    IEnumerable<string> Disciplinas(string al) => D.aulas.Concat(D.faltas).Concat(D.salaVirtual).Concat(D.atividades).Where(x => x.aluno == al).Select(x => x.disciplina)
        .Concat(al != null && D.notas.TryGetValue(al, out var n) ? n.Keys : Enumerable.Empty<string>()).Distinct().OrderBy(x => x);

    // Activities of the user's students (aluno = the user name) in that class, subject and day.
    IEnumerable<Item> Atividades(string login, string turma, string disciplina, string data)
    {
        var u = D.usuarios.FirstOrDefault(x => Same(x.login, login));
        var f = Dias(data);
        return D.atividades.Where(x => u != null && u.alunos.Contains(x.aluno) && (string.IsNullOrEmpty(turma) || Same(Aluno(x.aluno).turma, turma))
            && (string.IsNullOrEmpty(disciplina) || Same(x.disciplina, disciplina)) && f(x.dia)).OrderBy(x => x.dia).ThenBy(x => x.hora);
    }
    object AtividadesLista(Req q) => User(q) == null ? Array.Empty<object>() : new[] { new { Atividades = Atividades(q["aluno"], q["turma"], q["disciplina"], q["data"])
        .Select(x => new { ativid_nome = x.titulo, ativid_urlImagem = $"{q.Host}/foto/{x.codigo}.png", codAtivid = x.codigo, data = Fmt(Dia(x.dia)), x.hora,
            observacao_aluno = x.obsAluno, observacao_turma = x.texto,
            arquivos = new[] { new { arquivo_tipo = "html", arquivo_url = $"{q.Host}/paginas/atividade/{x.codigo}", codAtividArquivo = x.codigo + "-1" } } }).ToList() } };

    // Highlights running today, for the student's stage (etapa) or for everyone, in display order.
    object Destaques(Req q)
    {
        var u = User(q);
        if (u == null) return Invalido;
        var a = Student(u, q["codigo"]);
        return D.destaques.Where(x => a != null && x.dia >= 0 && x.prazo <= 0 && (x.etapa == null || x.etapa == a.etapa)).OrderBy(x => x.ordem)
            .Select(x => new { x.titulo, conteudo = x.texto, x.texto, link = $"{q.Host}/paginas/destaque/{x.codigo}", arquivo = "", tokenValido = true, x.ordem,
                url = $"{q.Host}/paginas/destaque/{x.codigo}", acesso = true, mensagem = "", modoExibicao = 1, prazoTerminoDateTime = Dia(x.prazo), prazoTermino = Fmt(Dia(x.prazo)) });
    }

    // ---- chat: a message has one recipient row per addressee, each with its own read mark ----
    Canal Canal(int id) => D.canais.FirstOrDefault(c => c.idCanal == id);
    Canal Canal(string id) => int.TryParse(id, out var i) ? Canal(i) : null;
    Contato Contato(string codigo) => D.contatos.FirstOrDefault(c => c.codigo.ToString() == codigo);
    Usuario Guardiao(string aluno) => D.usuarios.FirstOrDefault(u => u.alunos.Contains(aluno));
    string Nome(string codigo) => Contato(codigo)?.Nome ?? Aluno(codigo)?.nome ?? "";
    int IdUsuario(string codigo) => Contato(codigo)?.idUsuario ?? Guardiao(codigo)?.idUsuario ?? 0;
    IEnumerable<string> Membros(Canal c) => c.alunos.Concat(D.contatos.Where(x => x.canais.Contains(c.idCanal)).Select(x => x.codigo.ToString()));
    IEnumerable<Dest> Rows() => msgs.SelectMany(m => m.para);
    int NaoLidas(int canal, string para, string de = null) => msgs.Where(m => m.canal == canal && (de == null || m.de == de)).SelectMany(m => m.para).Count(r => r.codigo == para && !r.lido);

    Msg Enviar(Canal c, string de, string deNome, string para, string texto, DateTime quando, bool lido)
    {
        var m = new Msg { id = ++lastMsg, canal = c.idCanal, de = de, deNome = deNome, texto = texto, quando = quando,
            para = (para == "*" ? Membros(c).Where(x => x != de) : new[] { para }).Select(x => new Dest { id = ++lastDest, codigo = x, lido = lido, quando = lido ? quando : default }).ToList() };
        msgs.Add(m);
        return m;
    }

    object Canais(Req q)
    {
        var u = User(q);
        if (u == null) return new[] { new { idCanal = 0, tokenValido = false } };
        var a = Student(u, q["codigo"]);
        if (a == null) return new[] { new { idCanal = (int?)null, tokenValido = true } };
        return D.canais.Select(c => new { c.idCanal, c.nomeCanal, c.Tipo, Acesso = c.alunos.Contains(a.codigo), c.Enviar, grupoOrigem = false, c.grupoDestino, c.Turma,
            Qtd = NaoLidas(c.idCanal, a.codigo), tokenValido = true });
    }

    object Destinos(Req q)
    {
        var u = User(q);
        if (u == null) return new[] { new { codigo = -1, idCanal = 0, tokenValido = false } };
        var a = Student(u, q["codigoOrigem"]);
        var c = Canal(q["canal"]);
        var l = D.contatos.Where(x => a != null && c != null && c.alunos.Contains(a.codigo) && x.canais.Contains(c.idCanal)).Select(x => (object)new
        { idCanal = c.idCanal, x.codigo, x.idUsuario, x.Nome, NomeDisciplinas = x.disciplinas, IMG = $"{q.Host}/foto/{x.codigo}.png",
            Qtd = NaoLidas(c.idCanal, a.codigo, x.codigo.ToString()), tokenValido = true }).ToList();
        return l.Count > 0 ? l : new[] { new { codigo = 0, idCanal = c?.idCanal ?? 0, tokenValido = true } };
    }

    // One conversation, oldest first: the whole channel when it is channel-wide, else the student and that contact.
    object Mensagens(Req q)
    {
        var u = User(q);
        if (u == null) return Invalido;
        var a = Student(u, q["codigoOrigem"]);
        var c = Canal(q["idcanal"]);
        var outro = q["codigoDestino"];
        var l = msgs.Where(m => a != null && c != null && c.alunos.Contains(a.codigo) && m.canal == c.idCanal && (c.grupoDestino
                || m.de == a.codigo && m.para.Any(r => r.codigo == outro) || m.de == outro && m.para.Any(r => r.codigo == a.codigo)))
            .OrderBy(m => m.quando).Select(m =>
            {
                var meu = m.de == a.codigo;
                var r = m.para.FirstOrDefault(x => x.codigo == a.codigo) ?? m.para.First();
                return (object)new
                {
                    idMensagem = m.id, idMensagemDestino = r.id, r.lido, LidoQuando = r.lido ? r.quando : m.quando, lidoPor_nome = r.lido ? Nome(r.codigo) : "",
                    lido_idUsuario = r.lido ? IdUsuario(r.codigo) : 0, para_nome = m.para.Count > 1 ? c.nomeCanal : Nome(r.codigo),
                    para_idUsuario = m.para.Count > 1 ? 0 : IdUsuario(r.codigo), de_nome = m.deNome, de_idUsuario = meu ? 0 : IdUsuario(m.de), Codigo = m.id,
                    msgAnterior = false, dataHora = m.quando, mensagem = m.texto, codigoOrigem = meu ? u.login : m.de, codigoDestino = r.codigo,
                    img = $"{q.Host}/foto/{m.de}.png", tokenValido = true
                };
            }).ToList();
        return l.Count > 0 ? l : new[] { new { mensagem = (string)null, codigoDestino = "", lido = true, dataHora = Hoje, LidoQuando = Hoje, tokenValido = true } };
    }

    object GravarLido(Req q)
    {
        var u = User(q);
        if (u == null) return new { id = "", mensagem = "Sessão expirada", retorno = false, tokenValido = false };
        var para = q["codigoDestino"];
        var ids = (q["lista"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
        var rows = ids.Select(i => Rows().FirstOrDefault(r => r.id.ToString() == i.Trim() && r.codigo == para && u.alunos.Contains(para))).ToList();
        foreach (var r in rows.Where(r => r != null && !r.lido)) { r.lido = true; r.quando = Agora; }
        var ok = ids.Length > 0 && rows.All(r => r != null);
        return new { id = q["lista"], mensagem = ok ? "ok" : "Mensagem não encontrada", retorno = ok, tokenValido = true };
    }

    object GravarMensagem(Req q)
    {
        object R(string id, string msg, bool ok, bool valido = true) => new { lista = Array.Empty<string>(), resultado = new { id, mensagem = msg, retorno = ok, tokenValido = valido } };
        var u = User(q);
        if (u == null) return R("", "Sessão expirada", false, false);
        var a = Student(u, q["codigoOrigem"]);
        var c = Canal(q["idcanal"]);
        var texto = q.Whole("mensagem", "grupo");
        if (a == null || c == null || !c.alunos.Contains(a.codigo)) return R("", "Canal não disponível para o aluno", false);
        if (!c.Enviar) return R("", "Canal somente leitura", false);
        if (q["idUsuarioOrigem"] != u.idUsuario.ToString()) return R("", "Remetente inválido", false);
        if (string.IsNullOrWhiteSpace(texto)) return R("", "Mensagem vazia", false);
        var para = c.grupoDestino ? "*" : q["codigoDestino"];
        if (!c.grupoDestino && Contato(para)?.canais.Contains(c.idCanal) != true) return R("", "Destinatário inválido", false);
        var m = Enviar(c, a.codigo, u.nome, para, texto, Agora, false);
        Console.WriteLine($"[chat] {u.login}/{a.codigo} -> canal {c.idCanal} para {para}: {texto}");
        return R(m.id.ToString(), "ok", true);
    }

    object LocalizacaoGravar(Req q)
    {
        var u = User(q);
        if (u == null) return new { tokenValido = false, status = false };
        bool okLat = double.TryParse(q["Latitude"], NumberStyles.Float, Inv, out var lat), okLon = double.TryParse(q["Longitude"], NumberStyles.Float, Inv, out var lon);
        var alunos = (q["listaAlunos"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Where(x => Student(u, x) != null).ToList();
        if (okLat && okLon) foreach (var x in alunos) chegando[x] = (u.nome, lat, lon, q["situacao"] ?? "", Agora);
        if (okLat && okLon && alunos.Count > 0) Console.WriteLine($"[portaria] {u.login} a caminho para {string.Join(",", alunos)} em {lat},{lon}");
        return new { tokenValido = true, status = okLat && okLon && alunos.Count > 0 };
    }

    object GravarPlayerId(Req q)
    {
        var u = User(q);
        if (u == null) return new { playerID = "", status = false, tokenValido = false };
        if (u.login != q["codigo"]) return new { playerID = "", status = false, tokenValido = true };
        if (!string.IsNullOrEmpty(q["playerID"])) { players[u.login] = q["playerID"]; Console.WriteLine($"[push] {u.login} = {q["playerID"]}"); }
        return new { playerID = players.GetValueOrDefault(u.login) ?? "", status = players.ContainsKey(u.login), tokenValido = true };
    }

    // ---- pages ----
    Reply Pagina(string tipo, string codigo)
    {
        var lista = tipo switch { "comunicado" => D.comunicados, "ocorrencia" => D.ocorrencias, "salavirtual" => D.salaVirtual, "destaque" => D.destaques, _ => D.atividades };
        var x = lista.FirstOrDefault(i => Same(i.codigo, codigo));
        if (x == null) return Status(404);
        if (tipo == "ocorrencia") x.lido = true;
        var linhas = new List<string> { Fmt(Dia(x.dia)) + (x.hora != null ? " " + x.hora : "") };
        if (x.aluno != null) linhas.Add("Aluno(a): " + Aluno(x.aluno)?.nome);
        if (x.disciplina != null) linhas.Add("Disciplina: " + x.disciplina);
        if (tipo == "salavirtual" || tipo == "destaque") linhas.Add("Prazo: " + Fmt(Dia(x.prazo)));
        linhas.Add(x.texto);
        if (!string.IsNullOrEmpty(x.obsAluno)) linhas.Add("Observação: " + x.obsAluno);
        return Html(x.titulo, linhas);
    }
    Reply CarePagina(Req q)
    {
        var dia = ParseDia(q["data"] ?? "");
        var l = dia == null ? new List<Item>() : Atividades(q["aluno"], q["turma"], null, q["data"]).ToList();
        return Html($"Atividades do dia {(dia is { } d ? Fmt(d) : "")} - turma {q["turma"]}", l.Count == 0 ? new[] { "Nenhuma atividade neste dia." }
            : l.Select(x => $"{x.hora} {Aluno(x.aluno).nome} - {x.disciplina}: {x.titulo}. {x.texto} {x.obsAluno}"));
    }
    // Guardians on their way, for the gate; entries expire after ChegandoMinutos.
    Reply PortariaPagina()
    {
        foreach (var k in chegando.Where(x => x.Value.quando < Agora.AddMinutes(-ChegandoMinutos)).Select(x => x.Key).ToList()) chegando.Remove(k);
        return Html(D.escola.portaria.nome, chegando.Count == 0 ? new[] { "Ninguém a caminho." } : chegando.Select(x =>
            $"{x.Value.quando:HH:mm} {x.Value.por} a caminho para {Aluno(x.Key).nome} ({x.Value.situacao}) em {x.Value.lat.ToString(Inv)}, {x.Value.lon.ToString(Inv)}"));
    }

    static readonly HtmlEncoder Enc = HtmlEncoder.Create(System.Text.Unicode.UnicodeRanges.All);
    static Reply Json(object o) => new(200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(o, Js));
    static Reply Status(int s) => new(s, "text/plain", Array.Empty<byte>());
    static Reply Html(string titulo, IEnumerable<string> linhas) => new(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{Enc.Encode(titulo)}</title></head><body><h1>{Enc.Encode(titulo)}</h1>"
        + string.Concat(linhas.Select(l => $"<p>{Enc.Encode(l)}</p>")) + "</body></html>"));
}
