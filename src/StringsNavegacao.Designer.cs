namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao {
    /// <summary>
    ///   Uma classe de recurso fortemente tipada e internacionalizada para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Esta classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen
    // novamente ou recompile o VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringsNavegacao {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringsNavegacao() {
        }
        
        /// <summary>
        ///   Retorna a instância ResourceManager armazenada em cache utilizada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.StringsNavegacao", typeof(StringsNavegacao).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipada.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Adicionar {
            get {
                return ResourceManager.GetString("Adicionar", resourceCulture);
            }
        }
        
        public static string AFrente {
            get {
                return ResourceManager.GetString("AFrente", resourceCulture);
            }
        }

        public static string Alarmes {
            get {
                return ResourceManager.GetString("Alarmes", resourceCulture);
            }
        }

        public static string AlarmName {
            get {
                return ResourceManager.GetString("AlarmName", resourceCulture);
            }
        }

        public static string AlarmsList {
            get {
                return ResourceManager.GetString("AlarmsList", resourceCulture);
            }
        }
        
        public static string AlterarLegenda {
            get {
                return ResourceManager.GetString("AlterarLegenda", resourceCulture);
            }
        }

        public static string Altitude {
            get {
                return ResourceManager.GetString("Altitude", resourceCulture);
            }
        }
        
        
        public static string Antenna {
            get {
                return ResourceManager.GetString("Antenna", resourceCulture);
            }
        }
        
        public static string AoCentro {
            get {
                return ResourceManager.GetString("AoCentro", resourceCulture);
            }
        }
        
        public static string SemTrabalho {
            get {
                return ResourceManager.GetString("SemTrabalho", resourceCulture);
            }
        }

        public static string Configure {
            get {
                return ResourceManager.GetString("Configure", resourceCulture);
            }
        }
        
        public static string Veiculo {
            get {
                return ResourceManager.GetString("Veiculo", resourceCulture);
            }
        }
        
        public static string DeslocamentoLateral {
            get {
                return ResourceManager.GetString("DeslocamentoLateral", resourceCulture);
            }
        }
        
        public static string InformacaoAntena {
            get {
                return ResourceManager.GetString("InformacaoAntena", resourceCulture);
            }
        }
        
        public static string SelecioneArquivoShp {
            get {
                return ResourceManager.GetString("SelecioneArquivoShp", resourceCulture);
            }
        }
        
        public static string AposMudancaAplicativoReiniaiara {
            get {
                return ResourceManager.GetString("AposMudancaAplicativoReiniaiara", resourceCulture);
            }
        }

        public static string DispositivoAplicativoNaoCadastrado {
            get {
                return ResourceManager.GetString("DispositivoAplicativoNaoCadastrado", resourceCulture);
            }
        }
        
        public static string DoYouWishToContinue {
            get {
                return ResourceManager.GetString("DoYouWishToContinue", resourceCulture);
            }
        }

        public static string ErroConsultarEntAnal {
            get {
                return ResourceManager.GetString("ErroConsultarEntAnal", resourceCulture);
            }
        }

        public static string ErroGravarInformacoes {
            get {
                return ResourceManager.GetString("ErroGravarInformacoes", resourceCulture);
            }
        }
        
        public static string ErroIniciarSimuladorSensoPosicao {
            get {
                return ResourceManager.GetString("ErroIniciarSimuladorSensoPosicao", resourceCulture);
            }
        }
        
        public static string ErroIniciarSimuladorSensor {
            get {
                return ResourceManager.GetString("ErroIniciarSimuladorSensor", resourceCulture);
            }
        }
        
        public static string ErroIniciarSimuladorSensorPosicaoFlightGear {
            get {
                return ResourceManager.GetString("ErroIniciarSimuladorSensorPosicaoFlightGear", resourceCulture);
            }
        }
        
        public static string ErrorConfigurar {
            get {
                return ResourceManager.GetString("ErrorConfigurar", resourceCulture);
            }
        }
        
        public static string ReiniciarAplicativoMudancaIdioma {
            get {
                return ResourceManager.GetString("ReiniciarAplicativoMudancaIdioma", resourceCulture);
            }
        }

        public static string ErroDeslocadoImplementoFechandoAplicacao {
            get {
                return ResourceManager.GetString("ErroDeslocadoImplementoFechandoAplicacao", resourceCulture);
            }
        }
        
        public static string ErroObterDispositivoAplicando {
            get {
                return ResourceManager.GetString("ErroObterDispositivoAplicando", resourceCulture);
            }
        }
        
        public static string ErroObterDispositivoControlando {
            get {
                return ResourceManager.GetString("ErroObterDispositivoControlando", resourceCulture);
            }
        }
        
        public static string NenhumaPortaEncontrada {
            get {
                return ResourceManager.GetString("NenhumaPortaEncontrada", resourceCulture);
            }
        }
        
        public static string ApagarX {
            get {
                return ResourceManager.GetString("ApagarX", resourceCulture);
            }
        }
        
        public static string AreaTrabalhada {
            get {
                return ResourceManager.GetString("AreaTrabalhada", resourceCulture);
            }
        }
        
        public static string Automatico {
            get {
                return ResourceManager.GetString("Automatico", resourceCulture);
            }
        }
        
        public static string AvancarSecoes {
            get {
                return ResourceManager.GetString("AvancarSecoes", resourceCulture);
            }
        }
        
        public static string Bandeira {
            get {
                return ResourceManager.GetString("Bandeira", resourceCulture);
            }
        }
        
        public static string BarraDeLuz {
            get {
                return ResourceManager.GetString("BarraDeLuz", resourceCulture);
            }
        }
        
        public static string BemVindoPilotoGuia {
            get {
                return ResourceManager.GetString("BemVindoPilotoGuia", resourceCulture);
            }
        }
        
        public static string Bordadura {
            get {
                return ResourceManager.GetString("Bordadura", resourceCulture);
            }
        }
        
        public static string Buffer {
            get {
                return ResourceManager.GetString("Buffer", resourceCulture);
            }
        }
        
        public static string Cancelar {
            get {
                return ResourceManager.GetString("Cancelar", resourceCulture);
            }
        }
        
        public static string Carregar {
            get {
                return ResourceManager.GetString("Carregar", resourceCulture);
            }
        }
        
        public static string Configuracoes {
            get {
                return ResourceManager.GetString("Configuracoes", resourceCulture);
            }
        }
        
        public static string CorteAutomaticoAtivo {
            get {
                return ResourceManager.GetString("CorteAutomaticoAtivo", resourceCulture);
            }
        }
        
        public static string CorteDeSecao {
            get {
                return ResourceManager.GetString("CorteDeSecao", resourceCulture);
            }
        }
        
        public static string CorteManualAtivo {
            get {
                return ResourceManager.GetString("CorteManualAtivo", resourceCulture);
            }
        }
        
        public static string Criar {
            get {
                return ResourceManager.GetString("Criar", resourceCulture);
            }
        }
        
        public static string CurvaAB {
            get {
                return ResourceManager.GetString("CurvaAB", resourceCulture);
            }
        }
        
        public static string CurvaLivre {
            get {
                return ResourceManager.GetString("CurvaLivre", resourceCulture);
            }
        }
        
        public static string Dados {
            get {
                return ResourceManager.GetString("Dados", resourceCulture);
            }
        }
        
        public static string DeslocamentoAntena {
            get {
                return ResourceManager.GetString("DeslocamentoAntena", resourceCulture);
            }
        }
        
        public static string DeslocamentoImplemento {
            get {
                return ResourceManager.GetString("DeslocamentoImplemento", resourceCulture);
            }
        }
        
        public static string DistanciaTrabalhada {
            get {
                return ResourceManager.GetString("DistanciaTrabalhada", resourceCulture);
            }
        }
        
        public static string EscolhaOpcao {
            get {
                return ResourceManager.GetString("EscolhaOpcao", resourceCulture);
            }
        }
        
        public static string GerenciarAB {
            get {
                return ResourceManager.GetString("GerenciarAB", resourceCulture);
            }
        }
        
        public static string Gravar {
            get {
                return ResourceManager.GetString("Gravar", resourceCulture);
            }
        }
        
        public static string Guia2 {
            get {
                return ResourceManager.GetString("Guia2", resourceCulture);
            }
        }
        
        public static string Guia3 {
            get {
                return ResourceManager.GetString("Guia3", resourceCulture);
            }
        }
        
        public static string Idioma {
            get {
                return ResourceManager.GetString("Idioma", resourceCulture);
            }
        }
        
        public static string Importar {
            get {
                return ResourceManager.GetString("Importar", resourceCulture);
            }
        }
        
        public static string ImportarAB {
            get {
                return ResourceManager.GetString("ImportarAB", resourceCulture);
            }
        }
        
        public static string ImportarBordadura {
            get {
                return ResourceManager.GetString("ImportarBordadura", resourceCulture);
            }
        }
        
        public static string ImportarLinhas {
            get {
                return ResourceManager.GetString("ImportarLinhas", resourceCulture);
            }
        }
        
        public static string InformacaoDaAplicacao {
            get {
                return ResourceManager.GetString("InformacaoDaAplicacao", resourceCulture);
            }
        }
        
        public static string InformacaoDoSistema {
            get {
                return ResourceManager.GetString("InformacaoDoSistema", resourceCulture);
            }
        }
        
        public static string Informacoes {
            get {
                return ResourceManager.GetString("Informacoes", resourceCulture);
            }
        }
        
        public static string Interno {
            get {
                return ResourceManager.GetString("Interno", resourceCulture);
            }
        }
        
        public static string Linha {
            get {
                return ResourceManager.GetString("Linha", resourceCulture);
            }
        }
        
        public static string Mais {
            get {
                return ResourceManager.GetString("Mais", resourceCulture);
            }
        }
        
        public static string Manobra {
            get {
                return ResourceManager.GetString("Manobra", resourceCulture);
            }
        }
        
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        public static string Menos {
            get {
                return ResourceManager.GetString("Menos", resourceCulture);
            }
        }
        
        public static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        public static string MeuAplicativo {
            get {
                return ResourceManager.GetString("MeuAplicativo", resourceCulture);
            }
        }
        
        public static string NovoRes {
            get {
                return ResourceManager.GetString("NovoRes", resourceCulture);
            }
        }
        
        public static string Ocultar {
            get {
                return ResourceManager.GetString("Ocultar", resourceCulture);
            }
        }
        
        public static string Piloto {
            get {
                return ResourceManager.GetString("Piloto", resourceCulture);
            }
        }
        
        public static string PontoA {
            get {
                return ResourceManager.GetString("PontoA", resourceCulture);
            }
        }
        
        public static string PontoB {
            get {
                return ResourceManager.GetString("PontoB", resourceCulture);
            }
        }
        
        public static string QuantidadeSecoes {
            get {
                return ResourceManager.GetString("QuantidadeSecoes", resourceCulture);
            }
        }
        
        public static string Realinhar {
            get {
                return ResourceManager.GetString("Realinhar", resourceCulture);
            }
        }
        
        public static string RetaAB {
            get {
                return ResourceManager.GetString("RetaAB", resourceCulture);
            }
        }
        
        public static string Sair {
            get {
                return ResourceManager.GetString("Sair", resourceCulture);
            }
        }
        
        public static string Secao {
            get {
                return ResourceManager.GetString("Secao", resourceCulture);
            }
        }
        
        public static string SelecionarLinha {
            get {
                return ResourceManager.GetString("SelecionarLinha", resourceCulture);
            }
        }
        
        public static string SelecionarSHP {
            get {
                return ResourceManager.GetString("SelecionarSHP", resourceCulture);
            }
        }
        
        public static string SelecioneDBF {
            get {
                return ResourceManager.GetString("SelecioneDBF", resourceCulture);
            }
        }
        
        public static string TelaIndicadores {
            get {
                return ResourceManager.GetString("TelaIndicadores", resourceCulture);
            }
        }
        
        public static string TelaMapaDoTrabalho {
            get {
                return ResourceManager.GetString("TelaMapaDoTrabalho", resourceCulture);
            }
        }
        
        public static string TelaRelatorio {
            get {
                return ResourceManager.GetString("TelaRelatorio", resourceCulture);
            }
        }
        
        public static string TempoTrabalhado {
            get {
                return ResourceManager.GetString("TempoTrabalhado", resourceCulture);
            }
        }
        
        public static string TipoAplicacao {
            get {
                return ResourceManager.GetString("TipoAplicacao", resourceCulture);
            }
        }
        
        public static string TipoDeLinhas {
            get {
                return ResourceManager.GetString("TipoDeLinhas", resourceCulture);
            }
        }
        
        public static string Trabalho {
            get {
                return ResourceManager.GetString("Trabalho", resourceCulture);
            }
        }
        
        public static string Voltar {
            get {
                return ResourceManager.GetString("Voltar", resourceCulture);
            }
        }

        public static string VoltarSecoes {
            get {
                return ResourceManager.GetString("VoltarSecoes", resourceCulture);
            }
        }
        
        public static string Gravando {
            get {
                return ResourceManager.GetString("Gravando", resourceCulture);
            }
        }
        
        public static string Criando {
            get {
                return ResourceManager.GetString("Criando", resourceCulture);
            }
        }
        
        public static string Pausar {
            get {
                return ResourceManager.GetString("Pausar", resourceCulture);
            }
        }
        
        public static string Comer {
            get {
                return ResourceManager.GetString("Comer", resourceCulture);
            }
        }
        
        public static string AreaContorno {
            get {
                return ResourceManager.GetString("AreaContorno", resourceCulture);
            }
        }
        
        public static string Pausado {
            get {
                return ResourceManager.GetString("Pausado", resourceCulture);
            }
        }
        
        public static string Mostrar {
            get {
                return ResourceManager.GetString("Mostrar", resourceCulture);
            }
        }
        
        public static string Finalizar {
            get {
                return ResourceManager.GetString("Finalizar", resourceCulture);
            }
        }
        
        public static string Iniciar {
            get {
                return ResourceManager.GetString("Iniciar", resourceCulture);
            }
        }
        
        public static string Erro {
            get {
                return ResourceManager.GetString("Erro", resourceCulture);
            }
        }

        public static string TodasLinhas {
            get {
                return ResourceManager.GetString("TodasLinhas", resourceCulture);
            }
        }
        
        public static string NumeroDeSerie {
            get {
                return ResourceManager.GetString("NumeroDeSerie", resourceCulture);
            }
        }
        
        public static string VersaoDoSoftware {
            get {
                return ResourceManager.GetString("VersaoDoSoftware", resourceCulture);
            }
        }
        
        public static string Configurar {
            get {
                return ResourceManager.GetString("Configurar", resourceCulture);
            }
        }
        
        public static string Relatorio {
            get {
                return ResourceManager.GetString("Relatorio", resourceCulture);
            }
        }

        public static string Livre {
            get {
                return ResourceManager.GetString("Livre", resourceCulture);
            }
        }
        
        public static string Selecionar {
            get {
                return ResourceManager.GetString("Selecionar", resourceCulture);
            }
        }

        public static string ExibirOcultas {
            get {
                return ResourceManager.GetString("ExibirOcultas", resourceCulture);
            }
        }        
        
        public static string Atual {
            get {
                return ResourceManager.GetString("Atual", resourceCulture);
            }
        }
        
        public static string Parado {
            get {
                return ResourceManager.GetString("Parado", resourceCulture);
            }
        }
        
        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }
        
        public static string TempoParcialDeTrabalho {
            get {
                return ResourceManager.GetString("TempoParcialDeTrabalho", resourceCulture);
            }
        }
        
        public static string HorasTrabalhadas {
            get {
                return ResourceManager.GetString("HorasTrabalhadas", resourceCulture);
            }
        }
        
        public static string EmTranslado {
            get {
                return ResourceManager.GetString("EmTranslado", resourceCulture);
            }
        }
        
        public static string TempoParado {
            get {
                return ResourceManager.GetString("TempoParado", resourceCulture);
            }
        }
        
        public static string DesempenhoParcialDoTrabalho {
            get {
                return ResourceManager.GetString("DesempenhoParcialDoTrabalho", resourceCulture);
            }
        }
        
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        public static string Hora {
            get {
                return ResourceManager.GetString("Hora", resourceCulture);
            }
        }
        
        public static string Velocidade {
            get {
                return ResourceManager.GetString("Velocidade", resourceCulture);
            }
        }
        
        public static string Heading {
            get {
                return ResourceManager.GetString("Heading", resourceCulture);
            }
        }
        
        public static string Latitude {
            get {
                return ResourceManager.GetString("Latitude", resourceCulture);
            }
        }
        
        public static string Longitude {
            get {
                return ResourceManager.GetString("Longitude", resourceCulture);
            }
        }
        
        public static string Qualidade {
            get {
                return ResourceManager.GetString("Qualidade", resourceCulture);
            }
        }
        
        public static string Satelites {
            get {
                return ResourceManager.GetString("Satelites", resourceCulture);
            }
        }
        
        public static string ConfiguracaoGPS {
            get {
                return ResourceManager.GetString("ConfiguracaoGPS", resourceCulture);
            }
        }
        
        public static string ConfiguracaoDaAntena {
            get {
                return ResourceManager.GetString("ConfiguracaoDaAntena", resourceCulture);
            }
        }
        
        public static string InformacaoDaAntena {
            get {
                return ResourceManager.GetString("InformacaoDaAntena", resourceCulture);
            }
        }
        
        public static string Sucesso {
            get {
                return ResourceManager.GetString("Sucesso", resourceCulture);
            }
        }
        
        public static string AsConfigsAppForamSalvas {
            get {
                return ResourceManager.GetString("AsConfigsAppForamSalvas", resourceCulture);
            }
        }
        
        public static string Fechar {
            get {
                return ResourceManager.GetString("Fechar", resourceCulture);
            }
        }
        
        public static string ErroInesperado {
            get {
                return ResourceManager.GetString("ErroInesperado", resourceCulture);
            }
        }

        public static string AsConfigNaoForamSalvas {
            get {
                return ResourceManager.GetString("AsConfigNaoForamSalvas", resourceCulture);
            }
        }

        public static string DistanciaEntreSetas {
            get {
                return ResourceManager.GetString("DistanciaEntreSetas", resourceCulture);
            }
        }
        
        public static string DistanciaEntre {
            get {
                return ResourceManager.GetString("DistanciaEntre", resourceCulture);
            }
        }
        
        public static string Setas {
            get {
                return ResourceManager.GetString("Setas", resourceCulture);
            }
        }
        
        public static string Salvar {
            get {
                return ResourceManager.GetString("Salvar", resourceCulture);
            }
        }
        
        public static string VelMaxima {
            get {
                return ResourceManager.GetString("VelMaxima", resourceCulture);
            }
        }
        
        public static string VelMinima {
            get {
                return ResourceManager.GetString("VelMinima", resourceCulture);
            }
        }
        
        public static string Realinhamento {
            get {
                return ResourceManager.GetString("Realinhamento", resourceCulture);
            }
        }
        
        public static string Linhas {
            get {
                return ResourceManager.GetString("Linhas", resourceCulture);
            }
        }
        
        public static string Maxima {
            get {
                return ResourceManager.GetString("Maxima", resourceCulture);
            }
        }
        
        public static string Minima {
            get {
                return ResourceManager.GetString("Minima", resourceCulture);
            }
        }
        
        public static string Distancia {
            get {
                return ResourceManager.GetString("Distancia", resourceCulture);
            }
        }
        
        public static string DistanciaM {
            get {
                return ResourceManager.GetString("DistanciaM", resourceCulture);
            }
        }
        
        public static string ConfiguracaoVeiculo {
            get {
                return ResourceManager.GetString("ConfiguracaoVeiculo", resourceCulture);
            }
        }
        
        public static string Configuracao {
            get {
                return ResourceManager.GetString("Configuracao", resourceCulture);
            }
        }
        
        public static string Secoes {
            get {
                return ResourceManager.GetString("Secoes", resourceCulture);
            }
        }
        
        public static string TipoDeAplicacao {
            get {
                return ResourceManager.GetString("TipoDeAplicacao", resourceCulture);
            }
        }
        
        public static string QuantidadeDeSecoes {
            get {
                return ResourceManager.GetString("QuantidadeDeSecoes", resourceCulture);
            }
        }
        
        public static string TipoDeControle {
            get {
                return ResourceManager.GetString("TipoDeControle", resourceCulture);
            }
        }
        
        public static string LarguraDaAplicacao {
            get {
                return ResourceManager.GetString("LarguraDaAplicacao", resourceCulture);
            }
        }
        
        public static string TipoDeIdioma {
            get {
                return ResourceManager.GetString("TipoDeIdioma", resourceCulture);
            }
        }
        
        public static string Instalar {
            get {
                return ResourceManager.GetString("Instalar", resourceCulture);
            }
        }
        
        public static string OperadorTelaInicial {
            get {
                return ResourceManager.GetString("OperadorTelaInicial", resourceCulture);
            }
        }
        
        public static string VeiculoTelaInicial {
            get {
                return ResourceManager.GetString("VeiculoTelaInicial", resourceCulture);
            }
        }
        
        public static string Gerenciar {
            get {
                return ResourceManager.GetString("Gerenciar", resourceCulture);
            }
        }
        
        public static string Navegar {
            get {
                return ResourceManager.GetString("Navegar", resourceCulture);
            }
        }
        
        public static string AreaDeContorno {
            get {
                return ResourceManager.GetString("AreaDeContorno", resourceCulture);
            }
        }
        
        public static string ContornoAutomatico {
            get {
                return ResourceManager.GetString("ContornoAutomatico", resourceCulture);
            }
        }
        
        public static string ContornoManual {
            get {
                return ResourceManager.GetString("ContornoManual", resourceCulture);
            }
        }
        
        public static string SelecionarDBF {
            get {
                return ResourceManager.GetString("SelecionarDBF", resourceCulture);
            }
        }
        
        public static string DefinaPosicaoLimitePt1 {
            get {
                return ResourceManager.GetString("DefinaPosicaoLimitePt1", resourceCulture);
            }
        }
        
        public static string DefinaPosicaoLimitePt2 {
            get {
                return ResourceManager.GetString("DefinaPosicaoLimitePt2", resourceCulture);
            }
        }
        
        public static string DefinaPosicaoLimitePt3 {
            get {
                return ResourceManager.GetString("DefinaPosicaoLimitePt3", resourceCulture);
            }
        }
        
        public static string IniciarBordadura {
            get {
                return ResourceManager.GetString("IniciarBordadura", resourceCulture);
            }
        }
        
        public static string Implemento {
            get {
                return ResourceManager.GetString("Implemento", resourceCulture);
            }
        }
        
        public static string Esquerda {
            get {
                return ResourceManager.GetString("Esquerda", resourceCulture);
            }
        }
        
        public static string Direita {
            get {
                return ResourceManager.GetString("Direita", resourceCulture);
            }
        }
        
        public static string DistanciaBandeira {
            get {
                return ResourceManager.GetString("DistanciaBandeira", resourceCulture);
            }
        }
        
        public static string MarcarPontoA {
            get {
                return ResourceManager.GetString("MarcarPontoA", resourceCulture);
            }
        }
        
        public static string DesejaMarcarPontoA {
            get {
                return ResourceManager.GetString("DesejaMarcarPontoA", resourceCulture);
            }
        }
        
        public static string MarcarPontoB {
            get {
                return ResourceManager.GetString("MarcarPontoB", resourceCulture);
            }
        }
        
        public static string DesejaMarcarPontoB {
            get {
                return ResourceManager.GetString("DesejaMarcarPontoB", resourceCulture);
            }
        }
        
        public static string ErroMarcandoPontoB {
            get {
                return ResourceManager.GetString("ErroMarcandoPontoB", resourceCulture);
            }
        }
        
        public static string NaoEPossivelMarcarPontoB {
            get {
                return ResourceManager.GetString("NaoEPossivelMarcarPontoB", resourceCulture);
            }
        }
        
        public static string TerminarGravacao {
            get {
                return ResourceManager.GetString("TerminarGravacao", resourceCulture);
            }
        }
        
        public static string DesejaTerminarGravarCurvaLivre {
            get {
                return ResourceManager.GetString("DesejaTerminarGravarCurvaLivre", resourceCulture);
            }
        }
        
        public static string TerminarCriacaoBordadura {
            get {
                return ResourceManager.GetString("TerminarCriacaoBordadura", resourceCulture);
            }
        }
        
        public static string DesejaTerminarCriarBordadura {
            get {
                return ResourceManager.GetString("DesejaTerminarCriarBordadura", resourceCulture);
            }
        }
        
        public static string CancelarCriacaoDeBordadura {
            get {
                return ResourceManager.GetString("CancelarCriacaoDeBordadura", resourceCulture);
            }
        }
        
        public static string DesejaCancelarABordadura {
            get {
                return ResourceManager.GetString("DesejaCancelarABordadura", resourceCulture);
            }
        }
        
        public static string ApagarLinha {
            get {
                return ResourceManager.GetString("ApagarLinha", resourceCulture);
            }
        }
        
        public static string DesejaApagarLinhaSelecionada {
            get {
                return ResourceManager.GetString("DesejaApagarLinhaSelecionada", resourceCulture);
            }
        }
        
        public static string Sim {
            get {
                return ResourceManager.GetString("Sim", resourceCulture);
            }
        }
        
        public static string Nao {
            get {
                return ResourceManager.GetString("Nao", resourceCulture);
            }
        }
        
        public static string CancelarBordadura {
            get {
                return ResourceManager.GetString("CancelarBordadura", resourceCulture);
            }
        }
        
        public static string DesejaCancelarCriacaoBordadura {
            get {
                return ResourceManager.GetString("DesejaCancelarCriacaoBordadura", resourceCulture);
            }
        }
        
        public static string NaoFoiPossivelCriarBordadura {
            get {
                return ResourceManager.GetString("NaoFoiPossivelCriarBordadura", resourceCulture);
            }
        }
        
        public static string RealinhamentoCM {
            get {
                return ResourceManager.GetString("RealinhamentoCM", resourceCulture);
            }
        }
        
        public static string DistanciaEntreLinhas {
            get {
                return ResourceManager.GetString("DistanciaEntreLinhas", resourceCulture);
            }
        }
        
        public static string VelocidadeMaxima {
            get {
                return ResourceManager.GetString("VelocidadeMaxima", resourceCulture);
            }
        }
        
        public static string VelocidadeMinima {
            get {
                return ResourceManager.GetString("VelocidadeMinima", resourceCulture);
            }
        }
        
        public static string RealinhamentoDoisPontos {
            get {
                return ResourceManager.GetString("RealinhamentoDoisPontos", resourceCulture);
            }
        }

        public static string Max {
            get {
                return ResourceManager.GetString("Max", resourceCulture);
            }
        }
        
        public static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        public static string LinhasDoisPontos {
            get {
                return ResourceManager.GetString("LinhasDoisPontos", resourceCulture);
            }
        }
        
        public static string VelocidadeMaximaKMpH {
            get {
                return ResourceManager.GetString("VelocidadeMaximaKMpH", resourceCulture);
            }
        }
        
        public static string VelocidadeMinimaKMpH {
            get {
                return ResourceManager.GetString("VelocidadeMinimaKMpH", resourceCulture);
            }
        }
        
        public static string DistanciaDa {
            get {
                return ResourceManager.GetString("DistanciaDa", resourceCulture);
            }
        }
        
        public static string LinhaGuia {
            get {
                return ResourceManager.GetString("LinhaGuia", resourceCulture);
            }
        }
        
        public static string VelocidadeDoVeiculo {
            get {
                return ResourceManager.GetString("VelocidadeDoVeiculo", resourceCulture);
            }
        }
        
        public static string InsiraOValor {
            get {
                return ResourceManager.GetString("InsiraOValor", resourceCulture);
            }
        }
        
        public static string DistanciaDaLinhaGuiaDoisPontos {
            get {
                return ResourceManager.GetString("DistanciaDaLinhaGuiaDoisPontos", resourceCulture);
            }
        }
        
        public static string VelocidadeMedia {
            get {
                return ResourceManager.GetString("VelocidadeMedia", resourceCulture);
            }
        }
        
        public static string NomeDoTrabalho {
            get {
                return ResourceManager.GetString("NomeDoTrabalho", resourceCulture);
            }
        }
        
        public static string Tempos {
            get {
                return ResourceManager.GetString("Tempos", resourceCulture);
            }
        }
        
        public static string TempoTranslado {
            get {
                return ResourceManager.GetString("TempoTranslado", resourceCulture);
            }
        }
        
        public static string IndicadoresDoTrabalho {
            get {
                return ResourceManager.GetString("IndicadoresDoTrabalho", resourceCulture);
            }
        }
        
        public static string Apagar {
            get {
                return ResourceManager.GetString("Apagar", resourceCulture);
            }
        }

        public static string Alarms {
            get {
                return ResourceManager.GetString("Alarms", resourceCulture);
            }
        }

        public static string SelectAlarmType {
            get {
                return ResourceManager.GetString("SelectAlarmType", resourceCulture);
            }
        }
        
        public static string Prioridade {
            get {
                return ResourceManager.GetString("Prioridade", resourceCulture);
            }
        }
        
        public static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        public static string of {
            get {
                return ResourceManager.GetString("of", resourceCulture);
            }
        }
        
        public static string CriarBordadura {
            get {
                return ResourceManager.GetString("CriarBordadura", resourceCulture);
            }
        }
        
        public static string DesejaComecarCriarBordadura {
            get {
                return ResourceManager.GetString("DesejaComecarCriarBordadura", resourceCulture);
            }
        }
        
        public static string ErroDistLinhas {
            get {
                return ResourceManager.GetString("ErroDistLinhas", resourceCulture);
            }
        }
        
        public static string DesempenhoDoTrabalho {
            get {
                return ResourceManager.GetString("DesempenhoDoTrabalho", resourceCulture);
            }
        }
        
        public static string SelecaoRelatoriosCabecalho {
            get {
                return ResourceManager.GetString("SelecaoRelatoriosCabecalho", resourceCulture);
            }
        }
        
        public static string Indicadores {
            get {
                return ResourceManager.GetString("Indicadores", resourceCulture);
            }
        }
        
        public static string DistanciaParaAtivarOProximoLedPt1 {
            get {
                return ResourceManager.GetString("DistanciaParaAtivarOProximoLedPt1", resourceCulture);
            }
        }
        
        public static string DistanciaParaAtivarOProximoLedPt2 {
            get {
                return ResourceManager.GetString("DistanciaParaAtivarOProximoLedPt2", resourceCulture);
            }
        }
        
        public static string DistanciaDoRealinhamentoAutomaticoPt1 {
            get {
                return ResourceManager.GetString("DistanciaDoRealinhamentoAutomaticoPt1", resourceCulture);
            }
        }
        
        public static string DistanciaDoRealinhamentoAutomaticoPt2 {
            get {
                return ResourceManager.GetString("DistanciaDoRealinhamentoAutomaticoPt2", resourceCulture);
            }
        }
        
        public static string Mapa {
            get {
                return ResourceManager.GetString("Mapa", resourceCulture);
            }
        }
        
        public static string DadosDaOperacao {
            get {
                return ResourceManager.GetString("DadosDaOperacao", resourceCulture);
            }
        }
        
        public static string ImportarArquivos {
            get {
                return ResourceManager.GetString("ImportarArquivos", resourceCulture);
            }
        }
        
        public static string Porta {
            get {
                return ResourceManager.GetString("Porta", resourceCulture);
            }
        }
        
        public static string Atras {
            get {
                return ResourceManager.GetString("Atras", resourceCulture);
            }
        }
        
        public static string Centro {
            get {
                return ResourceManager.GetString("Centro", resourceCulture);
            }
        }
        
        public static string ConfiguracaoManualDaLargura {
            get {
                return ResourceManager.GetString("ConfiguracaoManualDaLargura", resourceCulture);
            }
        }
        
        public static string ConfigurarLarguraDasSecoes {
            get {
                return ResourceManager.GetString("ConfigurarLarguraDasSecoes", resourceCulture);
            }
        }
        
        public static string DataDaOcorrencia {
            get {
                return ResourceManager.GetString("DataDaOcorrencia", resourceCulture);
            }
        }
        
        public static string Deslocamento {
            get {
                return ResourceManager.GetString("Deslocamento", resourceCulture);
            }
        }
        
        public static string DistanciaAplicada {
            get {
                return ResourceManager.GetString("DistanciaAplicada", resourceCulture);
            }
        }
        
        public static string DistanciaDoDeslocamento {
            get {
                return ResourceManager.GetString("DistanciaDoDeslocamento", resourceCulture);
            }
        }
        
        public static string DistanciaDoDeslocamentoM {
            get {
                return ResourceManager.GetString("DistanciaDoDeslocamentoM", resourceCulture);
            }
        }
        
        public static string DistanciaEntreOsPontos {
            get {
                return ResourceManager.GetString("DistanciaEntreOsPontos", resourceCulture);
            }
        }
        
        public static string DistanciaPercorrida {
            get {
                return ResourceManager.GetString("DistanciaPercorrida", resourceCulture);
            }
        }
        
        public static string Espanhol {
            get {
                return ResourceManager.GetString("Espanhol", resourceCulture);
            }
        }
        
        public static string HorarioDaOcorrencia {
            get {
                return ResourceManager.GetString("HorarioDaOcorrencia", resourceCulture);
            }
        }
        
        public static string Ingles {
            get {
                return ResourceManager.GetString("Ingles", resourceCulture);
            }
        }
        
        public static string Largura {
            get {
                return ResourceManager.GetString("Largura", resourceCulture);
            }
        }
        
        public static string ListaDeAlarmes {
            get {
                return ResourceManager.GetString("ListaDeAlarmes", resourceCulture);
            }
        }
        
        public static string MapaDoTrabalho {
            get {
                return ResourceManager.GetString("MapaDoTrabalho", resourceCulture);
            }
        }
        
        public static string NecessarioConectarGPS {
            get {
                return ResourceManager.GetString("NecessarioConectarGPS", resourceCulture);
            }
        }
        
        public static string NumeroDeSecoes {
            get {
                return ResourceManager.GetString("NumeroDeSecoes", resourceCulture);
            }
        }
        
        public static string Portugues {
            get {
                return ResourceManager.GetString("Portugues", resourceCulture);
            }
        }
        
        public static string Primeira {
            get {
                return ResourceManager.GetString("Primeira", resourceCulture);
            }
        }
        
        public static string SecaoCentral {
            get {
                return ResourceManager.GetString("SecaoCentral", resourceCulture);
            }
        }
        
        public static string SecoesPonto {
            get {
                return ResourceManager.GetString("SecoesPonto", resourceCulture);
            }
        }
        
        public static string SelecioneSHP {
            get {
                return ResourceManager.GetString("SelecioneSHP", resourceCulture);
            }
        }
        
        public static string SemSinalGPS {
            get {
                return ResourceManager.GetString("SemSinalGPS", resourceCulture);
            }
        }
        
        public static string TempoDeTrabalho {
            get {
                return ResourceManager.GetString("TempoDeTrabalho", resourceCulture);
            }
        }
        
        public static string TipoDeAlarme {
            get {
                return ResourceManager.GetString("TipoDeAlarme", resourceCulture);
            }
        }
        
        public static string TipoDeAntena {
            get {
                return ResourceManager.GetString("TipoDeAntena", resourceCulture);
            }
        }
        
        public static string TransmissaoDeDados {
            get {
                return ResourceManager.GetString("TransmissaoDeDados", resourceCulture);
            }
        }
        
        public static string Ultima {
            get {
                return ResourceManager.GetString("Ultima", resourceCulture);
            }
        }
        
        public static string TempoTotal {
            get {
                return ResourceManager.GetString("TempoTotal", resourceCulture);
            }
        }
        
        public static string AlarmDataNenhum {
            get {
                return ResourceManager.GetString("AlarmDataNenhum", resourceCulture);
            }
        }
        
        public static string AltaPrioridade {
            get {
                return ResourceManager.GetString("AltaPrioridade", resourceCulture);
            }
        }
        
        public static string MediaPrioridade {
            get {
                return ResourceManager.GetString("MediaPrioridade", resourceCulture);
            }
        }
        
        public static string BaixaPrioridade {
            get {
                return ResourceManager.GetString("BaixaPrioridade", resourceCulture);
            }
        }
        
        public static string VelocidadeAngularMaxima {
            get {
                return ResourceManager.GetString("VelocidadeAngularMaxima", resourceCulture);
            }
        }
        
        public static string DesvioTrajetoria {
            get {
                return ResourceManager.GetString("DesvioTrajetoria", resourceCulture);
            }
        }
        
        public static string SaiuDaBordadura {
            get {
                return ResourceManager.GetString("SaiuDaBordadura", resourceCulture);
            }
        }
        
        public static string TipoDeSinalGPS {
            get {
                return ResourceManager.GetString("TipoDeSinalGPS", resourceCulture);
            }
        }
        
        public static string PerdaDeSinalGPS {
            get {
                return ResourceManager.GetString("PerdaDeSinalGPS", resourceCulture);
            }
        }
        
        public static string QuantidadeBaixasDeSatelite {
            get {
                return ResourceManager.GetString("QuantidadeBaixasDeSatelite", resourceCulture);
            }
        }
        
        public static string GanhaSinhalGPS {
            get {
                return ResourceManager.GetString("GanhaSinhalGPS", resourceCulture);
            }
        }
        
        public static string SairDaAplicacao {
            get {
                return ResourceManager.GetString("SairDaAplicacao", resourceCulture);
            }
        }
        
        public static string VoceDesejaSairDaTelaDeNavegacao {
            get {
                return ResourceManager.GetString("VoceDesejaSairDaTelaDeNavegacao", resourceCulture);
            }
        }
        
        public static string AlarmeExclamacao {
            get {
                return ResourceManager.GetString("AlarmeExclamacao", resourceCulture);
            }
        }
        
        public static string DesvioDeTrajetoriaExclamacao {
            get {
                return ResourceManager.GetString("DesvioDeTrajetoriaExclamacao", resourceCulture);
            }
        }
        
        public static string DesvioDeTrajetoria {
            get {
                return ResourceManager.GetString("DesvioDeTrajetoria", resourceCulture);
            }
        }
        
        public static string VelocidadeAngularMaximaExclamacao {
            get {
                return ResourceManager.GetString("VelocidadeAngularMaximaExclamacao", resourceCulture);
            }
        }
        
        public static string SinalGPSAdquirido {
            get {
                return ResourceManager.GetString("SinalGPSAdquirido", resourceCulture);
            }
        }
        
        public static string QuantidadeBaixaDeSatelites {
            get {
                return ResourceManager.GetString("QuantidadeBaixaDeSatelites", resourceCulture);
            }
        }
        
        public static string VelocidadeMaximaPonto {
            get {
                return ResourceManager.GetString("VelocidadeMaximaPonto", resourceCulture);
            }
        }
        
        public static string SaiuDaBordaduraPonto {
            get {
                return ResourceManager.GetString("SaiuDaBordaduraPonto", resourceCulture);
            }
        }
        
        public static string EntrouNaBordadura {
            get {
                return ResourceManager.GetString("EntrouNaBordadura", resourceCulture);
            }
        }
        
        public static string BandeiraExclamacao {
            get {
                return ResourceManager.GetString("BandeiraExclamacao", resourceCulture);
            }
        }
        
        public static string BandeiraColocada {
            get {
                return ResourceManager.GetString("BandeiraColocada", resourceCulture);
            }
        }
        
        public static string NaoFoiPossivelObterASessaoDoDispositivo {
            get {
                return ResourceManager.GetString("NaoFoiPossivelObterASessaoDoDispositivo", resourceCulture);
            }
        }
        
        public static string NaoFoiPossivelCadastrarOMapa {
            get {
                return ResourceManager.GetString("NaoFoiPossivelCadastrarOMapa", resourceCulture);
            }
        }
        
        public static string DistanciaEsquerdaDeveSerMenorQueADistanciaADireita {
            get {
                return ResourceManager.GetString("DistanciaEsquerdaDeveSerMenorQueADistanciaADireita", resourceCulture);
            }
        }
        
        public static string NaoFoiPossivelDescadastrarOMapa {
            get {
                return ResourceManager.GetString("NaoFoiPossivelDescadastrarOMapa", resourceCulture);
            }
        }
        
        public static string SessaoDoDispositivoNaoEncontrada {
            get {
                return ResourceManager.GetString("SessaoDoDispositivoNaoEncontrada", resourceCulture);
            }
        }
        
        public static string SessoesDeTrabalhoNaoEncontradas {
            get {
                return ResourceManager.GetString("SessoesDeTrabalhoNaoEncontradas", resourceCulture);
            }
        }
        
        public static string TipoDeControladorDoVeiculoNaoInformado {
            get {
                return ResourceManager.GetString("TipoDeControladorDoVeiculoNaoInformado", resourceCulture);
            }
        }
        
        public static string SessaoDoDispositivoFechada {
            get {
                return ResourceManager.GetString("SessaoDoDispositivoFechada", resourceCulture);
            }
        }
        
        public static string DispositivoControlandoNaoEncontrado {
            get {
                return ResourceManager.GetString("DispositivoControlandoNaoEncontrado", resourceCulture);
            }
        }
        
        public static string ConfiguracaoDaBarra {
            get {
                return ResourceManager.GetString("ConfiguracaoDaBarra", resourceCulture);
            }
        }
        
        public static string DistanciaEntreLedsCm {
            get {
                return ResourceManager.GetString("DistanciaEntreLedsCm", resourceCulture);
            }
        }
        
        public static string SensibilidadeDaBarra {
            get {
                return ResourceManager.GetString("SensibilidadeDaBarra", resourceCulture);
            }
        }
        
        public static string Alinhado {
            get {
                return ResourceManager.GetString("Alinhado", resourceCulture);
            }
        }
        
        public static string Desalinhado {
            get {
                return ResourceManager.GetString("Desalinhado", resourceCulture);
            }
        }
        
        public static string RealinhamentoAutoCM {
            get {
                return ResourceManager.GetString("RealinhamentoAutoCM", resourceCulture);
            }
        }
        
        public static string DPercorrida {
            get {
                return ResourceManager.GetString("DPercorrida", resourceCulture);
            }
        }
        
        public static string ApresentacaoRelatorioSessaoAtual {
            get {
                return ResourceManager.GetString("ApresentacaoRelatorioSessaoAtual", resourceCulture);
            }
        }
        
        public static string IdentidadeDoTrabalhoInvalida {
            get {
                return ResourceManager.GetString("IdentidadeDoTrabalhoInvalida", resourceCulture);
            }
        }
        
        public static string ApresentacaoRelatorioGeral {
            get {
                return ResourceManager.GetString("ApresentacaoRelatorioGeral", resourceCulture);
            }
        }
        
        public static string ApresentacaoRelatorioTitulo {
            get {
                return ResourceManager.GetString("ApresentacaoRelatorioTitulo", resourceCulture);
            }
        }
        
        public static string ApresentacaoRelatorioNomeTrab {
            get {
                return ResourceManager.GetString("ApresentacaoRelatorioNomeTrab", resourceCulture);
            }
        }
        
        public static string ApresentacaoRelatorioSubTituloTranslado {
            get {
                return ResourceManager.GetString("ApresentacaoRelatorioSubTituloTranslado", resourceCulture);
            }
        }
        
        public static string ApresentacaoRelatorioSubTituloDesempenho {
            get {
                return ResourceManager.GetString("ApresentacaoRelatorioSubTituloDesempenho", resourceCulture);
            }
        }
        
        public static string TrabalhoNaoEncontrado {
            get {
                return ResourceManager.GetString("TrabalhoNaoEncontrado", resourceCulture);
            }
        }

        public static string ApresentacaoListaDeAlarmesTitleList {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesTitleList", resourceCulture);
            }
        }

        public static string ApresentacaoListaDeAlarmesSeletorPaginaTitulo1 {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesSeletorPaginaTitulo1", resourceCulture);
            }
        }
        
        public static string ApresentacaoListaDeAlarmesComboBoxDataGridColuna3 {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesComboBoxDataGridColuna3", resourceCulture);
            }
        }
        
        public static string ApresentacaoListaDeAlarmesComboBoxDataGridColuna4 {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesComboBoxDataGridColuna4", resourceCulture);
            }
        }
        
        public static string ApresentacaoListaDeAlarmesComboBoxDataGridColuna1 {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesComboBoxDataGridColuna1", resourceCulture);
            }
        }
        
        public static string ApresentacaoListaDeAlarmesComboBoxDataGridColuna2 {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesComboBoxDataGridColuna2", resourceCulture);
            }
        }
        
        public static string ApresentacaoListaDeAlarmesSeletorPaginaTitulo2 {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesSeletorPaginaTitulo2", resourceCulture);
            }
        }
        
        public static string ApresentacaoListaDeAlarmesComboBoxPlaceholder {
            get {
                return ResourceManager.GetString("ApresentacaoListaDeAlarmesComboBoxPlaceholder", resourceCulture);
            }
        }
        
        public static string RelatorioTempoTrabalhado {
            get {
                return ResourceManager.GetString("RelatorioTempoTrabalhado", resourceCulture);
            }
        }
        
        public static string RelatorioAreaTrabalhada {
            get {
                return ResourceManager.GetString("RelatorioAreaTrabalhada", resourceCulture);
            }
        }
        
        public static string RelatorioAreaEfetiva {
            get {
                return ResourceManager.GetString("RelatorioAreaEfetiva", resourceCulture);
            }
        }
        
        public static string RelatorioAreaTrabalhadaContorno {
            get {
                return ResourceManager.GetString("RelatorioAreaTrabalhadaContorno", resourceCulture);
            }
        }
        
        public static string RelatorioAreaContorno {
            get {
                return ResourceManager.GetString("RelatorioAreaContorno", resourceCulture);
            }
        }
        
        public static string RelatorioDistanciaPercorrida {
            get {
                return ResourceManager.GetString("RelatorioDistanciaPercorrida", resourceCulture);
            }
        }
        
        public static string RelatorioPerimetroContorno {
            get {
                return ResourceManager.GetString("RelatorioPerimetroContorno", resourceCulture);
            }
        }
        
        public static string RelatorioRendimentoTrabalhado {
            get {
                return ResourceManager.GetString("RelatorioRendimentoTrabalhado", resourceCulture);
            }
        }
        
        public static string RelatorioRendimentoOperacional {
            get {
                return ResourceManager.GetString("RelatorioRendimentoOperacional", resourceCulture);
            }
        }
        
        public static string RelatorioRendimentoGerencial {
            get {
                return ResourceManager.GetString("RelatorioRendimentoGerencial", resourceCulture);
            }
        }
        
        public static string RelatorioRendimentoGlobal {
            get {
                return ResourceManager.GetString("RelatorioRendimentoGlobal", resourceCulture);
            }
        }
        
        public static string RelatorioRendimentoEfetivo {
            get {
                return ResourceManager.GetString("RelatorioRendimentoEfetivo", resourceCulture);
            }
        }

        public static string NaoFoiPossivelDescadastratOMapa {
            get {
                return ResourceManager.GetString("NaoFoiPossivelDescadastratOMapa", resourceCulture);
            }
        }

        public static string MapaTrabalho {
            get {
                return ResourceManager.GetString("MapaTrabalho", resourceCulture);
            }
        }

        public static string VelocidadeKmH {
            get {
                return ResourceManager.GetString("VelocidadeKmH", resourceCulture);
            }
        }
        
        public static string DistanciaDaLinha {
            get {
                return ResourceManager.GetString("DistanciaDaLinha", resourceCulture);
            }
        }
        
        public static string TempoProcesamento {
            get {
                return ResourceManager.GetString("TempoProcesamento", resourceCulture);
            }
        }
        
        public static string PilotoSemComunicacao {
            get {
                return ResourceManager.GetString("PilotoSemComunicacao", resourceCulture);
            }
        }
        
        public static string PilotoNaoCalibrado {
            get {
                return ResourceManager.GetString("PilotoNaoCalibrado", resourceCulture);
            }
        }
        
        public static string DesvioLinhaForaMeta {
            get {
                return ResourceManager.GetString("DesvioLinhaForaMeta", resourceCulture);
            }
        }
        
        public static string SistemaCalibrado {
            get {
                return ResourceManager.GetString("SistemaCalibrado", resourceCulture);
            }
        }
        
        public static string ErroPiloto {
            get {
                return ResourceManager.GetString("ErroPiloto", resourceCulture);
            }
        }
        
        public static string MudaSolucaoGps {
            get {
                return ResourceManager.GetString("MudaSolucaoGps", resourceCulture);
            }
        }
        
        public static string Ate {
            get {
                return ResourceManager.GetString("Ate", resourceCulture);
            }
        }
        
        public static string LegendaDosSensores {
            get {
                return ResourceManager.GetString("LegendaDosSensores", resourceCulture);
            }
        }
        
        public static string DistanciaDaLinhaM {
            get {
                return ResourceManager.GetString("DistanciaDaLinhaM", resourceCulture);
            }
        }
        
        public static string VelocidadeNormal {
            get {
                return ResourceManager.GetString("VelocidadeNormal", resourceCulture);
            }
        }
        
        public static string SelecioneArquivoShpComLinhas {
            get {
                return ResourceManager.GetString("SelecioneArquivoShpComLinhas", resourceCulture);
            }
        }
        
        public static string DesejaCancelarCriacaoLinha {
            get {
                return ResourceManager.GetString("DesejaCancelarCriacaoLinha", resourceCulture);
            }
        }
        
        public static string RelatorioAreaSemAplicar {
            get {
                return ResourceManager.GetString("RelatorioAreaSemAplicar", resourceCulture);
            }
        }
        
        public static string HorasParado {
            get {
                return ResourceManager.GetString("HorasParado", resourceCulture);
            }
        }
        
        public static string Telemetria {
            get {
                return ResourceManager.GetString("Telemetria", resourceCulture);
            }
        }
        
        public static string ArquivoShpUmPoligono {
            get {
                return ResourceManager.GetString("ArquivoShpUmPoligono", resourceCulture);
            }
        }
        
        public static string ArquivoNaoContemLinhas {
            get {
                return ResourceManager.GetString("ArquivoNaoContemLinhas", resourceCulture);
            }
        }
        
        public static string LegendaQuebrasNaturais {
            get {
                return ResourceManager.GetString("LegendaQuebrasNaturais", resourceCulture);
            }
        }
        
        public static string LegendaQuantis {
            get {
                return ResourceManager.GetString("LegendaQuantis", resourceCulture);
            }
        }
        
        public static string LegendaIntervalosIguais {
            get {
                return ResourceManager.GetString("LegendaIntervalosIguais", resourceCulture);
            }
        }
        
        public static string LegendaDesvioPadrao {
            get {
                return ResourceManager.GetString("LegendaDesvioPadrao", resourceCulture);
            }
        }
        
        public static string Aviso {
            get {
                return ResourceManager.GetString("Aviso", resourceCulture);
            }
        }
        
        public static string Aguarde {
            get {
                return ResourceManager.GetString("Aguarde", resourceCulture);
            }
        }
        
        public static string CarregandoTelemetrias {
            get {
                return ResourceManager.GetString("CarregandoTelemetrias", resourceCulture);
            }
        }
        
        public static string Atencao {
            get {
                return ResourceManager.GetString("Atencao", resourceCulture);
            }
        }
        
        public static string PierdaDeSinalGPSPonto {
            get {
                return ResourceManager.GetString("PierdaDeSinalGPSPonto", resourceCulture);
            }
        }
        
        public static string CarregandoLinhas {
            get {
                return ResourceManager.GetString("CarregandoLinhas", resourceCulture);
            }
        }
        
        public static string TamanhoBordadura {
            get {
                return ResourceManager.GetString("TamanhoBordadura", resourceCulture);
            }
        }
        
        public static string ErroImportandoShp {
            get {
                return ResourceManager.GetString("ErroImportandoShp", resourceCulture);
            }
        }
        
        public static string NenhumAlarmeGerado {
            get {
                return ResourceManager.GetString("NenhumAlarmeGerado", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string ArquivoShpDbfDiferentes {
            get {
                return ResourceManager.GetString("ArquivoShpDbfDiferentes", resourceCulture);
            }
        }
        
        public static string LinhaDistante {
            get {
                return ResourceManager.GetString("LinhaDistante", resourceCulture);
            }
        }
        
        public static string AveinteKmDistancia {
            get {
                return ResourceManager.GetString("AveinteKmDistancia", resourceCulture);
            }
        }
    }
}
