using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes
{
    /// <summary>
    /// Base view model for a vehicle guidance controller screen. It loads the device session first
    /// and then builds and loads the controller model for the chosen controller type.
    /// </summary>
    public abstract class ModeloApresentacaoControladorVeiculoIdentidade : ModeloApresentacaoBase<IdentidadeTipoControladorNavegacao>
    {
        public EventHandler<(string Title, string Message)>? ShowPopupErro;

        private readonly OpenShapeFileDialog openShapeFileDialog;
        /// <summary>
        /// A backing field for the <see cref="ModeloControlador"/> property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ModeloControladorNavegacao? modeloControladorNavegacao;

        /// <summary>
        /// A backing field for the <see cref="SessaoDoDispositivo"/> property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SessaoDoDispositivo sessaoDoDispositivo = new SessaoDoDispositivo();

        /// <summary>
        /// Initializes a new instance of the <see cref="ModeloApresentacaoControladorVeiculoIdentidade"/> class.
        /// </summary>
        /// <param name="bus">
        /// The bus (which represents the command/query side of a decentralized architecture) to communicate with the back
        /// end logic for the model. Must not be <c>null</c>.
        /// </param>
        /// <param name="messageDialog">
        /// The <see cref="MessageDialog"/> service for the view model to display messages to the user. Must not be
        /// <c>null</c>.
        /// </param>
        /// <param name="synchronizationContext">
        /// Synchronization context for the user interface thread. Must not be <c>null</c>.
        /// </param>
        /// <param name="navigationController">
        /// Responsible for the navigation outside window navigation for the user. Must not be <c>null</c>.
        /// </param>
        protected ModeloApresentacaoControladorVeiculoIdentidade(
            Bus bus,
            MessageDialog messageDialog, OpenShapeFileDialog openShapeFileDialog,
            SynchronizationContext synchronizationContext,
            NavigationController navigationController)
            : base(bus, messageDialog, synchronizationContext, navigationController)
        {
            this.openShapeFileDialog = openShapeFileDialog;

            // Enforced synchronisation with reset keeps save runs from overlapping, and the
            // command can run again once a save finishes.
            this.ComandoSalvar = new SynchronizedCommand(
                this.TaskComandoSalvar,
                behavior: SynchronizationBehavior.Enforced,
                resetWhenFinished: true);
        }

        public ModeloControladorNavegacao? ModeloControlador
        {
            get
            {
                return this.modeloControladorNavegacao;
            }

            private set
            {
                if (Equals(this.modeloControladorNavegacao, value))
                {
                    return;
                }

                this.modeloControladorNavegacao = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Command for the Salvar operation.
        /// </summary>
        public ICommand ComandoSalvar { get; }

        protected SessaoDoDispositivo SessaoDoDispositivo
        {
            get
            {
                return this.sessaoDoDispositivo;
            }

            private set
            {
                if (Equals(this.sessaoDoDispositivo, value))
                {
                    return;
                }

                this.sessaoDoDispositivo = value;
                this.OnPropertyChanged();
            }
        }

        protected override async Task OnRunStarting(IdentidadeTipoControladorNavegacao input)
        {
            var consulta = await this.Bus.Send(new ObterSessaoDoDispositivo()).WithSync();

            // If there is no session, the operator is told why and sent back. No controller model
            // is created, so ModeloControlador stays null.
            if (!consulta.TryGetValue(out var sessaoDoDispositivo, out var aviso))
            {
                this.ShowPopupErro?.Invoke(this, ("Sessao do Dispositivo não inicializado", $"Aviso: '{aviso}'"));

                // Returning here matters: the factory and LerConfiguracao need a valid session.
                await this.TaskComandoVoltar().WithSync();

                return;
            }

            // The session is stored before the factory runs, so LerConfiguracao receives the
            // session that was just read.
            this.SessaoDoDispositivo = sessaoDoDispositivo;

            var fabrica = new FabricaControladorVeiculo(this.Bus, this.MessageDialog, this.openShapeFileDialog, this.SynchronizationContext);

            // Replacing the model raises PropertyChanged only if it differs from the previous one.
            this.ModeloControlador = fabrica.Criar(input);

            // The read is not cancellable; it always runs to completion.
            await this.ModeloControlador.LerConfiguracao(this.SessaoDoDispositivo, CancellationToken.None).WithSync();

        }

        /// <summary>
        /// <see cref="ComandoSalvar"/>
        /// </summary>
        protected virtual async Task TaskComandoSalvar()
        {
            // Save is only valid after OnRunStarting has created the model. It throws if the
            // session load failed.
            Requires.NotNull(this.ModeloControlador, nameof(this.ModeloControlador));

            await this.ModeloControlador.SalvarConfiguracao().WithSync();
        }
    }
}
