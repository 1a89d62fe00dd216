// Stand-in for the framework's service context, passed to container registrations (unused here).
namespace Solribex.Infraestrutura.Dependency;

public class ServiceContext;
