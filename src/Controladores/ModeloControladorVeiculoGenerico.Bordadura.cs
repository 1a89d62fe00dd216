using System;
using System.Linq;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Alarmes;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;

public abstract partial class ModeloControladorVeiculoGenerico
{
    /// <summary>
    /// Libera os controles profissionais depois que uma linha AB é guardada; o ecrã que os mostra
    /// troca esta função.
    /// </summary>
    public Func<Task> LiberarControlesProfissionalSyncTask { get; set; } = () => Task.CompletedTask;

    /// <summary>
    /// Mostra a bordadura que o ControlBordadura acabou de importar e, se pedido, guarda-a no
    /// planejamento do trabalho, como uma curva fechada junto às linhas.
    /// </summary>
    private async Task<bool> CarregarBordadura(bool salvarNoTrabalho)
    {
        ComandoAlterarContorno?.Execute(ControlBordadura.ContornoGeo);

        ControlBordadura.IsBordaduraVisible = true;

        if (!salvarNoTrabalho || TrabalhoPorAplicacao == null)
        {
            return false;
        }

        await GuardarCurvaNoPlanejamento(new ShapeCurva(new GeoPolyLine2D(ControlBordadura.ContornoGeo.Points.ToArray()), StringsNavegacao.Bordadura, true)).NoSync();

        return true;
    }

    /// <summary>
    /// Flags are Bandeira alarms with value 0; checkpoints share the identity with value 1.
    /// </summary>
    private static bool EhAlarmeBandeira(ApontamentoAlarmeResumido apontamento)
    {
        return apontamento.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeNavegacao.Bandeira && Equals(apontamento.Valor, 0f);
    }
}
