/*
 * Drives the DataBinding view model directly, clicking its commands as the dialog would, then runs
 * GeneratePage on the chosen context and table. OpenWizard copies the project, picks a table and
 * moves past the table step. Generate writes the pages and checks each file for a leftover {{
 * placeholder and for balanced tags. The tests cover the step order of each layout, enum
 * serialization, and the files written for the Simple, Hierarchical and Details layouts.
 */
using System.Runtime.Serialization;
using Microsoft.VisualStudio.Extensibility.UI;
using MiroTro.GeneratePages;

namespace MiroTro.Tests;

/// <summary>The wizard's steps and the pages it generates, through DataBinding and GeneratePage as the wizard joins them.</summary>
public class WizardTests
{
    /// <summary>
    /// Runs the command to completion, so the next line sees the state it left.
    /// </summary>
    private static void Click(IAsyncCommand command) => command.ExecuteAsync(null, null!, CancellationToken.None).GetAwaiter().GetResult();

    private static (DataBinding Wizard, string Pages) OpenWizard(string tabla)
    {
        string proyecto = SampleProject.Copy();
        // Built from the project path, the wizard already has SelectedContexto set on the next
        // line.
        var wizard = new DataBinding(null!, proyecto);
        wizard.SelectedTabla = wizard.SelectedContexto.Tables.Single(o => o.ClassName == tabla);
        // Next from the table step moves to step 3, where a layout command is clicked.
        Click(wizard.NextCommand);
        // Pages are written under Pages/Mantenimientos beside the project file.
        return (wizard, Path.Combine(Path.GetDirectoryName(proyecto)!, "Pages", "Mantenimientos"));
    }

    private static Dictionary<string, string> Generate(DataBinding wizard, string pages)
    {
        new GeneratePage(wizard.SelectedContexto, wizard.SelectedTabla).CrearArchivos();
        var archivos = Directory.GetFiles(pages).ToDictionary(Path.GetFileName, File.ReadAllText);
        foreach (var (nombre, codigo) in archivos)
        {
            // Any {{ left in a file means a template placeholder was not replaced.
            Assert.False(codigo.Contains("{{"), $"{nombre} keeps a placeholder");
            // The last column, form field and tab keep their closing tags.
            foreach (string tag in new[] { "RadzenDataGridColumn", "EditorFormField", "RadzenTabsItem" })
            {
                // Split yields one piece more than its separator count, so equal lengths mean
                // equal numbers of opening and closing tags.
                Assert.Equal(codigo.Split($"<{tag} ").Length, codigo.Split($"</{tag}>").Length);
            }
        }
        return archivos;
    }

    [Fact]
    public void Wizard_FollowsTheStepsOfEachLayout()
    {
        var (wizard, _) = OpenWizard("Pedido");
        // Step 2 is the table step, and Next from it leads to step 3.
        Assert.Equal(3, wizard.CurrentStep);

        // Simple ends at the properties step; Back from there returns to the table.
        Click(wizard.SimpleCommand);
        // Simple has no later step, so forward is off and its negation is on.
        Assert.Equal((4, false, true), (wizard.CurrentStep, wizard.CanGoForward, wizard.NotCanGoForward));
        Click(wizard.BackCommand);
        // Back from step 4 skips the layout step and returns to the table.
        Assert.Equal(2, wizard.CurrentStep);

        // Hierarchical and Details go on to the child tables and their fields.
        foreach (var layout in new[] { wizard.HierarchicalCommand, wizard.DetailsCommand })
        {
            // Next to step 3, then the layout, then Next twice; both layouts end at step 6 with
            // forward off.
            Click(wizard.NextCommand);
            Click(layout);
            Click(wizard.NextCommand);
            Click(wizard.NextCommand);
            Assert.Equal((6, false), (wizard.CurrentStep, wizard.CanGoForward));
            while (wizard.CurrentStep > 2) Click(wizard.BackCommand);
        }

        // Ticking two children and picking the first edits the first.
        wizard.SelectedTabla.ChildList.ForEach(o => o.IsChecked = true);
        // ChildListChecked holds the ticked children; LineaPedido is the first of Pedido's two,
        // and selecting it sets SubTableSelected.
        wizard.SelectedTabla.ChildListSelected = wizard.SelectedTabla.ChildListChecked[0];
        Assert.Equal("LineaPedido", wizard.SelectedTabla.SubTableSelected?.ClassName);
    }

    [Fact]
    public void Enums_KeepTheirValuesThroughTheDataContract()
    {
        // Takes one value from each enum; a value lost in the round trip fails the test with a
        // different value or an exception.
        foreach (Enum valor in new Enum[] { ePaso.Tabla, eScope.Only_Edit, eTipoVariable.Navegación })
        {
            var serializador = new DataContractSerializer(valor.GetType());
            var xml = new MemoryStream();
            serializador.WriteObject(xml, valor);
            xml.Position = 0;
            Assert.Equal(valor, serializador.ReadObject(xml));
        }
    }

    [Fact]
    public void Generate_Simple_WritesTheGridAndEditPages()
    {
        var (wizard, pages) = OpenWizard("LineaPedido");
        Click(wizard.SimpleCommand);
        var sinColumna = wizard.SelectedTabla.Fields.Single(o => o.Name == "IdProducto");
        // Set through reflection to None, so IdProducto gets no display column.
        typeof(Field).GetProperty(nameof(Field.FieldsNavigationSelected))!.SetValue(sinColumna, "None");

        var archivos = Generate(wizard, pages);

        // With IdProducto set to None, the grid's Include takes only IdPedidoNavigation.
        Assert.Equal(new[] { "MantLineaPedido.razor", "MantLineaPedido.razor.cs", "MantLineaPedidoEdit.razor", "MantLineaPedidoEdit.razor.cs" }, archivos.Keys.Order());
        // Only the key with a display column is included.
        Assert.Contains("db.LineaPedido.Include(i=> i.IdPedidoNavigation);", archivos["MantLineaPedido.razor.cs"]);
        // 200 comes from the HasMaxLength on Observaciones.
        Assert.Contains("Max=\"200\"", archivos["MantLineaPedidoEdit.razor"]);
    }

    [Theory]
    [InlineData(eLayout.Hierarchical, "<Template Context=\"data\">", "Parent=data")]
    [InlineData(eLayout.Details, "<RadzenCard", "Parent=current")]
    public void Generate_WithTwoChildren_WritesTheSubPages(eLayout layout, string contenedor, string padre)
    {
        var (wizard, pages) = OpenWizard("Pedido");
        Click(layout == eLayout.Hierarchical ? wizard.HierarchicalCommand : wizard.DetailsCommand);
        Click(wizard.NextCommand);
        wizard.SelectedTabla.ChildList.ForEach(o => o.IsChecked = true);

        var archivos = Generate(wizard, pages);

        // A grid page, an edit page and the code file of each for Pedido and both children: 3
        // tables times 4 files.
        Assert.Equal(12, archivos.Count);
        foreach (var hijo in new[] { "LineaPedido", "Pago" })
        {
            // Hierarchical passes the row's data as Parent, and Details the current record.
            Assert.Contains($"<MantSub{hijo} {padre}></MantSub{hijo}>", archivos["MantPedido.razor"]);
            // A child grid filters on its foreign key matching the parent's key.
            Assert.Contains($"o.IdPedido == Parent.IdPedido", archivos[$"MantSub{hijo}.razor.cs"]);
            Assert.True(archivos.ContainsKey($"MantSub{hijo}Edit.razor.cs"));
        }
        Assert.Contains(contenedor, archivos["MantPedido.razor"]);
        Assert.Contains("<RadzenTabs>", archivos["MantPedido.razor"]);
        // A DateTime is a plain property, shown in the grid and the form.
        Assert.Contains("nameof(Pedido.Fecha)", archivos["MantPedido.razor"]);
        // The layout also ends with Pedido's own edit page.
        Assert.Contains("nameof(Pedido.Fecha)", archivos["MantPedidoEdit.razor"]);
        // A child edit page keeps the field length set in the context.
        Assert.Contains("Max=\"200\"", archivos["MantSubLineaPedidoEdit.razor"]);
    }
}
