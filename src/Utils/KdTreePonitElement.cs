/*
 * Pairs a 2D position with an unsigned id, passes both to the base class and keeps a copy for ID.
 */
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils
{
    public class KdTreePonitElement : Point2DIndexable
    {
        private UInt32 id;

        public KdTreePonitElement(Point2D position, UInt32 id) : base(position, id)
        {
            this.id = id;
        }

        public UInt32 ID => id;
    }

}
