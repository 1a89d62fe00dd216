/*
 * View model for the guide-vehicle general settings screen, which edits a maximum and minimum
 * speed stored in the sensor meta collection of the device being applied. At start it converts
 * that collection into navigation metas, copies the speed range into the two properties and then
 * disables saving. Each speed edit recomputes whether saving is allowed. Saving writes the values
 * back into the same metas object, rebuilds the device's collection, sends the changed device over
 * the bus and runs either the error or the success popup command. The metas object is the state
 * shared between start and save.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Presentation.View;
using Solribex.Validation;
using MetasSensorNavegacao = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores.MetasSensorNavegacao;
using MetaSensor = Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.MetaSensor;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloGuia
{
    public class ModeloApresentacaoConfiguracaoGeralVeiculoGuia : ModeloApresentacaoControlador<ControladorVeiculoGuia>
    {

        /// <summary>
        /// Comando para Pop-Up Salvar
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand showPopUpSalvar;

        /// <summary>
        /// Comando para Pop-Up Erro
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand showPopUpErro;

        /// <summary>
        /// A Velocidade Máxima
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float velocidadeMaxima;

        /// <summary>
        /// A Velocidade Minima
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float velocidadeMinima;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isSalvarEnabled;

        /// <summary>
        /// Starts as an empty instance and is replaced at start only when a device is being
        /// applied; saving mutates whichever instance is held here.
        /// </summary>
        private MetasSensorNavegacao metasSensorNavegacao = new MetasSensorNavegacao();

        public ModeloApresentacaoConfiguracaoGeralVeiculoGuia(
            Bus bus,
            MessageDialog messageDialog, 
            SynchronizationContext synchronizationContext,
            NavigationController navigationController,
            ControladorVeiculoGuia controladorVeiculoGuia)
        : base(bus, messageDialog, synchronizationContext, navigationController, controladorVeiculoGuia) 
        {
        }

        /// <summary>
        /// Assigned from outside the view model; it is executed with a null parameter after a
        /// successful save, and leaving it null means no popup is shown.
        /// </summary>
        public ICommand ShowPopUpSalvar
        {
            get
            {
                return this.showPopUpSalvar;
            }

            set
            {
                if (Equals(this.showPopUpSalvar, value))
                {
                    return;
                }

                this.showPopUpSalvar = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Executed with a null parameter when the save returns any warning other than success; a
        /// null command shows nothing.
        /// </summary>
        public ICommand ShowPopUpErro
        {
            get
            {
                return this.showPopUpErro;
            }

            set
            {
                if (Equals(this.showPopUpErro, value))
                {
                    return;
                }

                this.showPopUpErro = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Velocidade Máxima a ter de Controle 
        /// </summary>
        public float VelocidadeMaxima
        {
            get { return this.velocidadeMaxima; }

            set
            {
                // Exact float comparison, so re-entering the same value neither raises
                // notifications nor re-enables saving.
                if (this.velocidadeMaxima == value) 
                {
                    return;
                }

                this.velocidadeMaxima = value;
                // Runs before the notification so the Salvar enabled state is already updated when
                // the view reacts to the new speed.
                this.OnVelocidadeMaximaChanged();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Velocidade Minima a ter de Controle 
        /// </summary>
        public float VelocidadeMinima
        {
            get { return this.velocidadeMinima; }

            set
            {
                if (this.velocidadeMinima == value)
                {
                    return;
                }

                this.velocidadeMinima = value;
                this.OnVelocidadeMinimaChanged();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only the speed setters, the start routine and the save routine change this; the view
        /// cannot set it.
        /// </summary>
        public bool IsSalvarEnabled
        {
            get
            {
                return this.isSalvarEnabled;
            }

            private set
            {
                if (this.isSalvarEnabled == value)
                {
                    return;
                }

                this.isSalvarEnabled = value;
                this.OnPropertyChanged();
            }
        }

        protected override async Task OnRunStarting(Void input)
        {
            // The base start runs first, and the controller is read only after it has finished.
            await base.OnRunStarting(input).WithSync();

            if(this.ControladorNavegacao.DispositivoAplicando != null)
            {
                // Converts the device's flat sensor meta collection into navigation metas so the
                // speed entry can be read directly.
                this.metasSensorNavegacao = ServicoSensorNavegacao.ObterNavegacao(this.ControladorNavegacao.DispositivoAplicando.ColecaoMetaSensor);

                if (metasSensorNavegacao.Velocidade != null)
                {
                    // Setting through the property fires the change handler, which can enable
                    // saving; for example a loaded max of 12 and min of 2 with a device yields
                    // true here.
                    VelocidadeMaxima = metasSensorNavegacao.Velocidade.Maximo;
                }

                if (metasSensorNavegacao.Velocidade != null)
                {
                    VelocidadeMinima = metasSensorNavegacao.Velocidade.Minimo;
                }
            }

            // Undoes any enabling caused by loading, so a value read from the device does not
            // count as an unsaved edit and Salvar waits for a real change by the user.
            this.IsSalvarEnabled = false;
        }

        /// <summary>
        /// <see cref="ModeloApresentacaoControlador{TModeloControlador}.ComandoSalvar"/>
        /// </summary>
        protected override async Task TaskComandoSalvar()
        {

            // Seta os Valores para a Colecao Meta Sensor
            if (metasSensorNavegacao.Velocidade != null)
            {
                // Updates the existing speed entry in place, keeping the rest of the metas object
                // unchanged.
                metasSensorNavegacao.Velocidade.Maximo = VelocidadeMaxima;
                metasSensorNavegacao.Velocidade.Minimo = VelocidadeMinima;
            }
            else // Caso não tenha a Instancia, cria a mesma
            {
                // Creates the speed entry when the device had none, so the saved collection always
                // contains a speed range.
                metasSensorNavegacao.Velocidade = new MetaSensor()
                {
                    Maximo = VelocidadeMaxima,
                    Minimo = VelocidadeMinima
                };
            }

            // Salva a Colecao no Dispositivo que esta sendo Controlado / Aplicado
            this.ControladorNavegacao.DispositivoAplicando.ColecaoMetaSensor = ServicoSensorNavegacao.ObterColecao(metasSensorNavegacao);

            // Salva o Dispositivo que esta sendo Controlado / Aplicado
            var aviso = await ServicoDispositivoAplicando.Alterar(this.Bus, this.ControladorNavegacao.DispositivoAplicando.Identidade.IdentidadeDispositivo, this.ControladorNavegacao.DispositivoAplicando).WithSync();

            // Disabled after every attempt, successful or not, so a retry needs the user to change
            // a speed first.
            this.IsSalvarEnabled = false;

            // Any result other than success, not only specific failures, selects the error popup.
            if (aviso != AvisosDispositivoAplicando.Sucesso)
            {
                ShowPopUpErro?.Execute(null);
            }
            else
            {
                ShowPopUpSalvar?.Execute(null);
            }
        }

        /// <summary>
        /// Both handlers use the same rule, so the order in which speeds are edited does not
        /// matter; max 10 and min 0 enables, max 0 or min -1 disables, and no applied device always
        /// disables.
        /// </summary>
        private void OnVelocidadeMaximaChanged() => this.IsSalvarEnabled = this.VelocidadeMaxima > 0 && this.VelocidadeMinima >= 0 && this.ControladorNavegacao.DispositivoAplicando != null;

        private void OnVelocidadeMinimaChanged() => this.IsSalvarEnabled = this.VelocidadeMaxima > 0 && this.VelocidadeMinima >= 0 && this.ControladorNavegacao.DispositivoAplicando != null;
    }
}
