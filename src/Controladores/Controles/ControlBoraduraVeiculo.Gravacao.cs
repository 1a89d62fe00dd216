using System.ComponentModel;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles
{
    public partial class ControlBoraduraVeiculo
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Começa a gravar a bordadura a partir dos próximos pontos, com os pontos deslocados pelo
        /// deslocamento dado.
        /// </summary>
        public void IniciarBordadura(Position2D posicao, Metre deslocamento)
        {
            // A fresh line is recorded; the first fix received becomes its first point.
            linhaCriacaoBordadura = PolyLine2D.Zero;
            contPontosGravacao = 0;
            deslocamentoBordadura = deslocamento;
            BordaduraPausada = false;
            CriandoBordadura = true;
        }
    }
}
