/*
 * Runs the host's Main in-process with a redirected console and a chosen UI culture, then compares
 * what it printed: the menu line, the prompt for no project or no context, and the values the
 * dialog shows. RunHost restores the console and the culture in finally, so later tests see the
 * real ones.
 */
using System.Globalization;

namespace MiroTro.Tests;

/// <summary>The command's outcomes, run through the Visual Studio stand-in as its start command runs it.</summary>
public class VisualStudioHostTests
{
    /// <summary>Runs the host in a UI culture, as LANG sets it, with the dialog's actions as its input.</summary>
    private static async Task<string> RunHost(string input, string[] args, string culture = "en-US")
    {
        TextWriter consoleOut = Console.Out;
        TextReader consoleIn = Console.In;
        CultureInfo uiCulture = CultureInfo.CurrentUICulture;
        var output = new StringWriter();
        Console.SetOut(output);
        // The host's dialog loop reads these lines as actions; an empty input ends the loop at
        // once.
        Console.SetIn(new StringReader(input));
        // The host hands this culture to the extension as ClientUICulture, which decides the
        // language of the prompt.
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
        try
        {
            // Main returns 0 whenever the command completes, prompt or dialog.
            Assert.Equal(0, await VisualStudioHost.Program.Main(args));
        }
        finally
        {
            Console.SetOut(consoleOut);
            Console.SetIn(consoleIn);
            CultureInfo.CurrentUICulture = uiCulture;
        }
        return output.ToString();
    }

    [Theory]
    [InlineData("en-US", "No project selected in solution explorer")]
    [InlineData("es-ES", "No se ha seleccionado ningún proyecto en el explorador de soluciones")]
    public async Task NoProject_PromptsInTheUICulture(string culture, string mensaje)
    {
        string output = await RunHost("", [], culture);

        // Empty entries are dropped, so only printed lines are compared, in order.
        Assert.Equal(new[] { "Tools > MiroTro Wizard", mensaje }, output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public async Task ProjectWithoutDbContext_Prompts()
    {
        string carpeta = Directory.CreateTempSubdirectory("sincontexto").FullName;
        File.WriteAllText(Path.Combine(carpeta, "App.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\" />");
        File.WriteAllText(Path.Combine(carpeta, "Cliente.cs"), "namespace App.Models; public class Cliente { public int IdCliente { get; set; } }");

        string output = await RunHost("", [Path.Combine(carpeta, "App.csproj")]);

        // An App.csproj with a plain class and no DbContext subclass leads to this prompt.
        Assert.Contains("No DBContext defined in the solution", output);
    }

    [Fact]
    public async Task SampleProject_OpensTheWizardDialog()
    {
        // CurrentStep prints the step, Items and SelectedContexto.Tables print numbered entries,
        // and Close ends the loop.
        string output = await RunHost("CurrentStep\nItems\nSelectedContexto.Tables\nClose\n", [SampleProject.Copy()]);

        Assert.Equal(new[] { "Tools > MiroTro Wizard", "Zenlaro Wizard Scaffold", "CurrentStep: 2", "0: Tienda - TiendaContext",
            "0: Estado", "1: LineaPedido", "2: Pago", "3: Pedido", "4: Producto", "5: Proveedor" }, output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
