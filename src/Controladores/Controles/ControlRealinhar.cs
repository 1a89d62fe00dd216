using System.Diagnostics;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles
{

    public partial class ControlRealinhar
        {

        /// <summary>
        /// Barramento de Mensagens
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Bus bus;

        /// <summary>
        /// Sensor de Posição Preciso para Aplicacao de Plantio
        /// </summary>
        private ComponenteTeorico componenteTeoricoSensorPosicao;

        /// <summary>
        /// Guarda a Identidade do Dispostivo selecionado para Aplicação
        /// </summary>
        private IdentidadeDispositivo identidadeDispositivo;

        /// <summary>
        /// Construtor Obrigatório para ControlRealinhar
        /// </summary>
        /// <param name="bus">Barramento de Mensagens</param>
        public ControlRealinhar(Bus bus)
            {
                this.bus = bus;
            }

        /// <summary>
        /// Inicializa ControlRealinhar.
        /// </summary>
        /// <param name="idDispositivo">Identidade do Dispositivo do Componente Plantio</param>
        /// <param name="componenteTeoricoSensorPos">Componente Teorico do Sensor de Posição Preciso</param>
        public void InicializarControlRealinhar(IdentidadeDispositivo idDispositivo, ComponenteTeorico componenteTeoricoSensorPos)
            {
                identidadeDispositivo = idDispositivo;
                componenteTeoricoSensorPosicao = componenteTeoricoSensorPos;

                // The offset starts at zero and centred, so the guidance line is unshifted until
                // the operator realigns. The task is not awaited, so the method returns before the
                // change completes and any failure goes unobserved.
                this.MudarCorrelacaoDeRealinhamento(PositionUtm2D.Zero, DirecaoDeRealinhamento.Centro);
            }

        /// <summary>
        /// Realinha para a direita
        /// </summary>
        public async Task RealinharDireita(Metre distance)
            {
                // A positive easting component shifts to the right; only the X axis moves and the
                // northing offset stays zero. A distance of 0.5 m gives an offset of (0.5, 0).
                await MudarCorrelacaoDeRealinhamento(new PositionUtm2D(distance, Metre.Zero), DirecaoDeRealinhamento.Direita).NoSync();
            }

        public async Task RealinharEsquerda(Metre distance)
            {
                // The distance is negated, so 0.5 m becomes an offset of (-0.5, 0). Passing a
                // negative distance would shift to the right instead.
                await MudarCorrelacaoDeRealinhamento(new PositionUtm2D(-distance, Metre.Zero), DirecaoDeRealinhamento.Esquerda).NoSync();
            }

        public async Task RealinharZero()
        {
            // This clears the offset to zero but reports DirecaoDeRealinhamento.Zero, not the
            // Centro used at initialisation.
            await MudarCorrelacaoDeRealinhamento(PositionUtm2D.Zero, DirecaoDeRealinhamento.Zero).NoSync();
        }
    }
}
