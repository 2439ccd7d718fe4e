using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualStudio.Extensibility;

namespace MiroTro;

/// <summary>
/// Extension entry point.
/// </summary>
[VisualStudioContribution]
internal class ExtensionEntrypoint : Extension
{
    /// <inheritdoc />
    public override ExtensionConfiguration ExtensionConfiguration => new()
    {
        Metadata = new(
                id: "MiroTro.d3194b72-6a91-4226-bbe6-54b717ca5a39",
                version: this.ExtensionAssemblyVersion,
                publisherName: "Zenlaro Integración de Sistemas",
                displayName: "MiroTro",
                description: "MiroTro"),
    };

    /// <inheritdoc />
    protected override void InitializeServices(IServiceCollection serviceCollection)
    {
        // Keeps the base registrations, including the shared TraceSource that CommandWizard
        // receives through its constructor.
        base.InitializeServices(serviceCollection);

        // You can configure dependency injection here by adding services to the serviceCollection.
    }
}
