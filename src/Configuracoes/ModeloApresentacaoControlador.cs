using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes
{
    /// <summary>
    /// Base view model for a settings screen bound to one controller. It reads the device session
    /// and loads the controller's configuration before the derived screen reads it.
    /// </summary>
    public abstract class ModeloApresentacaoControlador<TModeloControlador> : ModeloApresentacaoBase<Void>
        where TModeloControlador : ModeloControladorNavegacao
    {
        public EventHandler<(string Title, string Message)>? ShowPopupErro;

        protected ModeloApresentacaoControlador(
            Bus bus,
            MessageDialog messageDialog,
            SynchronizationContext synchronizationContext,
            NavigationController navigationController,
            TModeloControlador controladorNavegacao)
            : base(bus, messageDialog, synchronizationContext, navigationController)
        {
            this.ControladorNavegacao = controladorNavegacao;

            // Save runs never overlap, and the command can run again once a save finishes.
            this.ComandoSalvar = new SynchronizedCommand(
                this.TaskComandoSalvar,
                behavior: SynchronizationBehavior.Enforced,
                resetWhenFinished: true);
        }

        public TModeloControlador ControladorNavegacao { get; }

        /// <summary>
        /// Command for the Salvar operation.
        /// </summary>
        public ICommand ComandoSalvar { get; }

        protected override async Task OnRunStarting(Void input)
        {
            var consulta = await this.Bus.Send(new ObterSessaoDoDispositivo()).WithSync();

            // Without a session the operator is told why and sent back, and the configuration is
            // not loaded.
            if (!consulta.TryGetValue(out var sessaoDoDispositivo, out var aviso))
            {
                this.ShowPopupErro?.Invoke(this, ("Sessao do Dispositivo não inicializado", $"Aviso: '{aviso}'"));

                await this.TaskComandoVoltar().WithSync();

                return;
            }

            await this.ControladorNavegacao.LerConfiguracao(sessaoDoDispositivo, CancellationToken.None).WithSync();
        }

        /// <summary>
        /// <see cref="ComandoSalvar"/>
        /// </summary>
        protected virtual async Task TaskComandoSalvar()
        {
            await this.ControladorNavegacao.SalvarConfiguracao().WithSync();
        }
    }
}
