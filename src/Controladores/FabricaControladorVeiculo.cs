/*
 * Builds navigation controllers from a controller-type enum value. Each controller gets the bus
 * and synchronization context held by the factory, and the guide controller also gets the
 * shape-file dialog.
 */
using System;
using System.Threading;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Presentation.View;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;

public sealed class FabricaControladorVeiculo
{
    private readonly Bus bus;
    private readonly MessageDialog messageDialog;
    private readonly OpenShapeFileDialog openShapeFileDialog;
    private readonly SynchronizationContext synchronizationContext;

    /// <summary>
    /// Stores the dependencies once, so every controller made by Criar shares the same bus and
    /// synchronization context.
    /// </summary>
    public FabricaControladorVeiculo(Bus bus, MessageDialog messageDialog, OpenShapeFileDialog openShapeFileDialog, SynchronizationContext synchronizationContext)
    {
        this.bus = bus;
        this.messageDialog = messageDialog;
        this.openShapeFileDialog = openShapeFileDialog;
        this.synchronizationContext = synchronizationContext;
    }

    public ModeloControladorNavegacao Criar(IdentidadeTipoControladorNavegacao identidade)
    {
        // Each call returns a new instance. The pilot controllers get null for all four control
        // arguments and no checkpoint control. An enum value without an arm here throws
        // ArgumentException naming that value.
        return identidade switch
        {
            IdentidadeTipoControladorNavegacao.NavegacaoGuia =>
                new ControladorVeiculoGuia(bus, openShapeFileDialog, synchronizationContext, null, null, null, null),
            IdentidadeTipoControladorNavegacao.NavegacaoPilotoEletrico =>
                new ControladorVeiculoPilotoEletrico(bus, synchronizationContext, null, null, null, null),
            IdentidadeTipoControladorNavegacao.NavegacaoPilotoHidraulico => 
                new ControladorVeiculoPilotoHidraulico(bus, synchronizationContext, null, null, null, null),
            _ => throw new ArgumentException($"Identidade de tipo de controlador veiculo desconhecida: {identidade}")
        };
    }
}
