/*
 * Presentation model for editing two integer distances of the light bar settings,
 * DistanciaEntrePontosBarraDeLuz and DistanciaDeRealinhamento, on the controller held in
 * ModeloControlador. When a run starts, it copies the stored values out of Parametros and replaces
 * any zero value with a default. It writes those defaults into ParametrosEditaveis and saves once.
 * Every edit of either distance recomputes IsSalvarEnabled, which is true only while both are
 * positive. The save command copies both values into ParametrosEditaveis, calls SalvarConfiguracao
 * and runs ShowPopUpSalvar or ShowPopUpErro according to the result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Mathematics.Model;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase
{
    public class ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo : ModeloApresentacaoControladorVeiculoIdentidade
    {
        /// <summary>
        /// Commands run after a save succeeds or fails; if one is null, nothing is shown.
        /// </summary>
        private ICommand showPopUpSalvar;
        private ICommand showPopUpErro;
        /// <summary>
        /// Backing fields start at 0, which OnRunStarting treats as no value and replaces with a
        /// default.
        /// </summary>
        private int distanciaEntrePontosBarraDeLuz;
        private int distanciaDeRealinhamento;
        private bool isSalvarEnabled;

        public ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo(
            Bus bus,
            MessageDialog messageDialog,
            OpenShapeFileDialog openShapeFileDialog,
            SynchronizationContext synchronizationContext,
            NavigationController navigationController) : base(bus, messageDialog, openShapeFileDialog, synchronizationContext,
            navigationController)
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

        public int DistanciaEntrePontosBarraDeLuz
        {
            get => distanciaEntrePontosBarraDeLuz;
            set
            {
                // The guard means writing the same value raises no notification and does not
                // re-run the Save check.
                if(distanciaEntrePontosBarraDeLuz == value)
                    return;

                distanciaEntrePontosBarraDeLuz = value;
                // The Save check runs before this property's own notification, so IsSalvarEnabled
                // is already current when the view reacts.
                OnDistanciaEntrePontosBarraDeLuzChanged();
                OnPropertyChanged(nameof(DistanciaEntrePontosBarraDeLuz));
            }
        }

        public int DistanciaDeRealinhamento
        {
            get => distanciaDeRealinhamento;
            set
            {
                if(distanciaDeRealinhamento == value)
                    return;

                distanciaDeRealinhamento = value;
                OnDistanciaDeRealinhamentoChanged();
                OnPropertyChanged(nameof(DistanciaDeRealinhamento));
            }
        }

        public bool IsSalvarEnabled
        {
            get => isSalvarEnabled;
            set
            {
                if(isSalvarEnabled == value)
                    return;

                isSalvarEnabled = value;
                OnPropertyChanged(nameof(IsSalvarEnabled));
            }
        }

        protected override async Task OnRunStarting(IdentidadeTipoControladorNavegacao input)
        {
            await base.OnRunStarting(input).WithSync();

            // The base went back without a session, so there is no controller to read.
            if(ModeloControlador is null)
                return;

            // A null parameter leaves the property untouched, so on a fresh instance it stays 0
            // and gets the default below.
            if(ModeloControlador.Parametros.DistanciaEntrePontosBarraDeLuz is not null)
            {
                DistanciaEntrePontosBarraDeLuz = (int)ModeloControlador.Parametros.DistanciaEntrePontosBarraDeLuz;
            }

            if(ModeloControlador.Parametros.DistanciaRealinhamentoLateral is not null)
            {
                DistanciaDeRealinhamento = (int)ModeloControlador.Parametros.DistanciaRealinhamentoLateral;
            }

            // Set only when a default had to be written, so the controller is saved at start only
            // when something changed here.
            var alterarDispositivoControlando = false;

            // Covers both a stored 0 and a missing value; a negative stored value is kept as it
            // is.
            if(DistanciaEntrePontosBarraDeLuz == 0)
            {
                DistanciaEntrePontosBarraDeLuz = 10;
                // The default goes into ParametrosEditaveis as a float, e.g. 10 becomes 10f, so
                // the save below persists it.
                ModeloControlador.ParametrosEditaveis.DistanciaEntrePontosBarraDeLuz =
                    Convert.ToSingle(DistanciaEntrePontosBarraDeLuz);

                alterarDispositivoControlando = true;
            }

            if(DistanciaDeRealinhamento == 0)
            {
                DistanciaDeRealinhamento = 5;
                ModeloControlador.ParametrosEditaveis.DistanciaRealinhamentoLateral =
                    Convert.ToSingle(DistanciaDeRealinhamento);
                alterarDispositivoControlando = true;
            }

            if(alterarDispositivoControlando)
            {
                // The result of this save is not checked, and no popup is shown.
                await ModeloControlador.SalvarConfiguracao().WithSync();
            }

            // The setters above have already turned Save on through the change handlers, e.g.
            // loading 10 and 5 gives true; this turns it off so a freshly loaded screen has
            // nothing pending.
            IsSalvarEnabled = false;
        }

        protected override async Task TaskComandoSalvar()
        {
            ModeloControlador.ParametrosEditaveis.DistanciaEntrePontosBarraDeLuz = Convert.ToSingle(DistanciaEntrePontosBarraDeLuz);
            ModeloControlador.ParametrosEditaveis.DistanciaRealinhamentoLateral = Convert.ToSingle(DistanciaDeRealinhamento);
            
            if(await ModeloControlador.SalvarConfiguracao().WithSync())
            {
                // On failure IsSalvarEnabled is left as it was, so the user can try again.
                IsSalvarEnabled = false;
                ShowPopUpSalvar?.Execute(null);
            }
            else
            {
                ShowPopUpErro?.Execute(null);
            }
        }

        private void OnDistanciaEntrePontosBarraDeLuzChanged()
        {
            // Both handlers apply the same rule because either edit can make the pair valid or
            // invalid, e.g. 10 and 0 gives false, 10 and 5 gives true.
            IsSalvarEnabled = DistanciaEntrePontosBarraDeLuz > 0 && DistanciaDeRealinhamento > 0;
        }

        private void OnDistanciaDeRealinhamentoChanged()
        {
            IsSalvarEnabled = DistanciaEntrePontosBarraDeLuz > 0 && DistanciaDeRealinhamento > 0;
        }
    }
}
