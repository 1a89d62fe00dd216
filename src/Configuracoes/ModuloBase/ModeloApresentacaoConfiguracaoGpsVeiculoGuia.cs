/*
 * Presentation model for editing one float setting, BufferDeSobreAplicacao, of the
 * ControladorVeiculoGuia reached through ControladorNavegacao. A run start loads the stored value
 * from Parametros when it is present and then turns Save off. Each change recomputes
 * IsSalvarEnabled. The save command writes the value into ParametrosEditaveis, calls
 * SalvarConfiguracao and runs ShowPopUpSalvar or ShowPopUpErro according to the result.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase
{
    public class ModeloApresentacaoConfiguracaoGpsVeiculoGuia : ModeloApresentacaoControlador<ControladorVeiculoGuia>
    {
        private ICommand showPopUpSalvar;
        private ICommand showPopUpErro;
        private float bufferDeSobreAplicacao;
        private bool isSalvarEnabled;

        public ModeloApresentacaoConfiguracaoGpsVeiculoGuia(
            Bus bus, 
            MessageDialog messageDialog,
            SynchronizationContext synchronizationContext,
            NavigationController navigationController,
            ControladorVeiculoGuia controladorVeiculoGuia) : base(bus, messageDialog, synchronizationContext, navigationController, controladorVeiculoGuia)
        {
        }

        public ICommand ShowPopUpSalvar
        {
            get => showPopUpSalvar;
            set
            {
                if(Equals(showPopUpSalvar, value))
                    return;

                showPopUpSalvar = value;
                OnPropertyChanged(nameof(ShowPopUpSalvar));
            }
        }
        public ICommand ShowPopUpErro
        {
            get => showPopUpErro;
            set
            {
                if(Equals(showPopUpErro, value))
                    return;

                showPopUpErro = value;
                OnPropertyChanged(nameof(ShowPopUpErro));
            }
        }
        public float BufferDeSobreAplicacao
        {
            get => bufferDeSobreAplicacao;
            set
            {
                // Exact float comparison: only an identical value skips the notification and the
                // Save check.
                if(bufferDeSobreAplicacao == value)
                    return;

                bufferDeSobreAplicacao = value;
                OnBufferDeSobreAplicacaoChanged();
                OnPropertyChanged(nameof(BufferDeSobreAplicacao));
            }
        }

        public bool IsSalvarEnabled
        {
            get => isSalvarEnabled;
            // Private setter: only this class decides when Save is available.
            private set
            {
                if(isSalvarEnabled == value)
                    return;

                isSalvarEnabled = value;
                OnPropertyChanged(nameof(IsSalvarEnabled));
            }
        }

        protected override async Task OnRunStarting(Void input)
        {
            await base.OnRunStarting(input).WithSync();

            // With no stored value the field keeps its current value, which is 0f on a fresh
            // instance.
            if(ControladorNavegacao.Parametros.BufferDeSobreAplicacao is not null)
            {
                BufferDeSobreAplicacao = ControladorNavegacao.Parametros.BufferDeSobreAplicacao.Value;
            }

            // Loading a value runs the change handler, which can turn Save on; this resets it so
            // nothing is pending right after load.
            IsSalvarEnabled = false;
        }
        
        protected override async Task TaskComandoSalvar()
        {
            // The value is written into ParametrosEditaveis only at this point, so edits stay
            // local until the user saves.
            ControladorNavegacao.ParametrosEditaveis.BufferDeSobreAplicacao = BufferDeSobreAplicacao;
            
            if(await ControladorNavegacao.SalvarConfiguracao().WithSync())
            {
                // On failure Save stays enabled, so the user can retry.
                IsSalvarEnabled = false;
                ShowPopUpSalvar?.Execute(null);
            }
            else
            {
                ShowPopUpErro?.Execute(null);
            }
        }

        private void OnBufferDeSobreAplicacaoChanged()
        {
            // Zero counts as valid here, e.g. 0 gives true and -0.5 gives false; a NaN value also
            // gives false because every comparison with NaN is false.
            IsSalvarEnabled = BufferDeSobreAplicacao >= 0;
        }
    }
}
