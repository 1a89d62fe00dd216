/*
 * Supplies the navigation presentation-model layer's dependency registrations to the base
 * ImmutableContainerBuilder. The constructor hands over GetRegistrations, which yields eleven
 * transient entries for vehicle controls, vehicle controllers and configuration presentation
 * models.
 */
using System.Collections.Generic;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloGuia;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.DependencyInversion;

public sealed class VeiculoControladorModeloApresentacaoContainerRegistration : ImmutableContainerBuilder
{
    /// <summary>
    /// Registrations are fixed at construction through the base constructor, so adding a type means
    /// adding a yield line in GetRegistrations.
    /// </summary>
    public VeiculoControladorModeloApresentacaoContainerRegistration()
        : base(GetRegistrations()) { }
    /// <summary>
    /// Wraps the same registration sequence in a separate ImmutableContainerBuilder.
    /// </summary>
    private static IEnumerable<ContainerBuilder> GetBuilders()
    {
        yield return new ImmutableContainerBuilder(GetRegistrations());
    }

    /// <summary>
    /// An iterator: registration objects are created lazily on each enumeration of the sequence,
    /// not when the method is called.
    /// </summary>
    private static IEnumerable<ContainerRegistration> GetRegistrations()
    {
        // Each entry passes an explicit null ServiceContext; the cast fixes which CreateTransient
        // overload receives it.
        yield return CreateTransient<ControlLinhasVeiculo>((ServiceContext)null);
        yield return CreateTransient<ControlBoraduraVeiculo>((ServiceContext)null);
        yield return CreateTransient<ControlRealinhar>((ServiceContext)null);
        yield return CreateTransient<ControlBandeira>((ServiceContext)null);
        yield return CreateTransient<ControlCheckpoint>((ServiceContext)null);
        yield return CreateTransient<ControladorVeiculoGuia>((ServiceContext)null);
        yield return CreateTransient<ControladorVeiculoPilotoEletrico>((ServiceContext)null);
        yield return CreateTransient<ControladorVeiculoPilotoHidraulico>((ServiceContext)null);

        // Unlike the eight entries above, these three configuration models also call
        // WithAbstractions on their registration.
        yield return CreateTransient<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>((ServiceContext)null).WithAbstractions();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoGeralVeiculoGuia>((ServiceContext)null).WithAbstractions();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoGpsVeiculoGuia>((ServiceContext)null).WithAbstractions();
    }
}
