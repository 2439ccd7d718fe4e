/*
 * Tests the solution analyzer by scanning a copied project and small generated ones, then checking
 * the contexts, tables, fields and relations it builds. One test walks the Tienda models end to
 * end. One parses property attributes on their own through Roslyn. One writes a minimal project
 * whose OnModelCreating body changes with each case.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace MiroTro.Tests;

public class SolutionAnalyzerTests
{
    [Fact]
    public void AnalyzeSolution_ReadsContextTablesAndFieldsOfTheSample()
    {
        // Each call scans a fresh temporary copy, so tests share no files.
        var contextos = SolutionAnalyzer.AnalyzeSolution(SampleProject.Copy());

        var contexto = Assert.Single(contextos);
        // Display joins the project name and the context class name with " - ".
        Assert.Equal("Tienda - TiendaContext", contexto.Display);
        Assert.Equal(("Tienda", "Models"), (contexto.Namespace, contexto.ModelFolder));
        // Proveedor is listed even though it has no Entity block, because every DbSet is a table.
        Assert.Equal(new[] { "Estado", "LineaPedido", "Pago", "Pedido", "Producto", "Proveedor" }, contexto.Tables.Select(o => o.Display));
        // Finds one field by table class name and property name; Single fails the test if either
        // is missing or repeated.
        Field Campo(string tabla, string nombre) => contexto.Tables.Single(o => o.ClassName == tabla).Fields.Single(o => o.Name == nombre);

        // Kinds (an optional navigation too), keys from HasKey and [Key], lengths from HasMaxLength
        // and [StringLength], also on a table with no fluent configuration.
        Assert.Equal(eTipoVariable.Navegación, Campo("LineaPedido", "IdProductoNavigation").TipoVariable);
        // IdProducto is an int?, yet it stays a Propiedad; only its navigation is a Navegación.
        Assert.Equal(eTipoVariable.Propiedad, Campo("LineaPedido", "IdProducto").TipoVariable);
        // A collection navigation such as Pedido.Pago is read as a Lista.
        Assert.Equal(eTipoVariable.Lista, Campo("Pedido", "Pago").TipoVariable);
        Assert.True(Campo("Pedido", "IdPedido").IsPrimaryKey);
        // Pago has no HasKey call, so this key comes from [Key].
        Assert.True(Campo("Pago", "IdPago").IsPrimaryKey);
        // 80 comes from HasMaxLength(80) on Cliente.
        Assert.Equal(80, Campo("Pedido", "Cliente").MaxLength);
        Assert.Equal(40, Campo("Pago", "Referencia").MaxLength);
        // Proveedor's 80 comes only from [StringLength(80)], since it has no fluent block.
        Assert.Equal(80, Campo("Proveedor", "Nombre").MaxLength);

        // Headers come from HasComment, else from the humanized name.
        Assert.Equal("Nombre del cliente", Campo("Pedido", "Cliente").Header);
        // Without a HasComment, IdLineaPedido is split at its capitals and every word after the
        // first is lowercased.
        Assert.Equal("Id linea pedido", Campo("LineaPedido", "IdLineaPedido").Header);

        // Names starting with "id" are grid only, unless they are foreign keys.
        Assert.Equal(eScope.Only_Grid, Campo("LineaPedido", "IdLineaPedido").Scope);
        // Cliente does not start with "id", so it appears in both the grid and the edit form.
        Assert.Equal(eScope.Grid_And_Edit, Campo("Pedido", "Cliente").Scope);

        // Relations from HasOne(...).WithMany(...), with the key from HasForeignKey or [ForeignKey].
        var relacion = contexto.Tables.Single(o => o.ClassName == "LineaPedido").Relations.Last();
        Assert.Equal(("IdPedidoNavigation", "LineaPedido", "IdPedido"), (relacion.Navigation, relacion.NavigationInverse, relacion.ForeignKey));
        // Pago's block has no HasForeignKey, so this checks the attribute path.
        Assert.Equal("IdPedido", contexto.Tables.Single(o => o.ClassName == "Pago").Relations.Single().ForeignKey);

        // A foreign key offers the target's plain, non-key columns, and takes the first, else "None".
        var fk = Campo("LineaPedido", "IdProducto");
        // IdProducto is the key of the IdProductoNavigation relation, which makes it a foreign
        // key.
        Assert.True(fk.IsForeignKey);
        Assert.Equal(eScope.Grid_And_Edit, fk.Scope);
        // Producto's columns without its key IdProducto and its LineaPedido collection, after the
        // leading None entry.
        Assert.Equal(new[] { "None", "Descripcion", "Precio" }, fk.FieldsNavigation);
        Assert.Equal("Descripcion", fk.FieldsNavigationSelected);
        Assert.True(Campo("Pago", "IdPedido").IsForeignKey);
        // Estado has only its key and a collection, so there is no column to pick and None stays
        // selected.
        Assert.Equal("None", Campo("Pedido", "IdEstado").FieldsNavigationSelected);
        // A primary key that is not a foreign key offers only None.
        Assert.Equal(new[] { "None" }, Campo("Pedido", "IdPedido").FieldsNavigation);
    }

    /// <summary>
    /// Recognised attributes in separate brackets are joined with ';'. When several sit in one
    /// comma-separated list, only Iskey appears. [Required] gives an empty string.
    /// </summary>
    [Theory]
    [InlineData("[Key]", "Iskey")]
    [InlineData("[StringLength(50)]", "MaxLenght: 50")]
    [InlineData("[ForeignKey(\"IdPedido\")]", "FK: IdPedido")]
    [InlineData("[InverseProperty(\"Pago\")]", "IP: Pago")]
    [InlineData("[Key][StringLength(50)]", "Iskey;MaxLenght: 50")]
    [InlineData("[Key, StringLength(50)]", "Iskey")]
    [InlineData("[Required]", "")]
    public void Atributos_ReadsTheRecognisedAttributes(string atributos, string esperado)
    {
        // Puts the attributes on a property of a throwaway class, parses it with Roslyn and takes
        // the single property declaration.
        var propiedad = CSharpSyntaxTree.ParseText($"class C {{ {atributos} public int P {{ get; set; }} }}")
            .GetCompilationUnitRoot().DescendantNodes().OfType<PropertyDeclarationSyntax>().Single();

        Assert.Equal(esperado, new Atributos(propiedad.AttributeLists).ToString());
    }

    /// <summary>
    /// Each case is one OnModelCreating body. The remaining arguments are the Alumno field to
    /// check, its expected MaxLength and comment, and the relation navigations in order, joined by
    /// commas.
    /// </summary>
    [Theory]
    [InlineData("entity.Property(e => e.Nombre).HasMaxLength(30);", "Nombre", 30, null, "")]
    [InlineData("entity.Property(e => e.Nombre).HasComment(\"Nombre completo\");", "Nombre", null, "Nombre completo", "")]
    [InlineData("entity.HasOne(d => d.IdGrupoNavigation).WithMany(p => p.Alumno).HasForeignKey(d => d.IdGrupo);", "IdGrupo", null, null, "IdGrupoNavigation")]
    [InlineData("entity.HasOne(d => d.IdGrupoNavigation).WithMany(p => p.Alumno);", "IdGrupo", null, null, "IdGrupoNavigation")]
    [InlineData("entity.HasOne(d => d.IdGrupoNavigation).WithMany(p => p.Alumno).HasForeignKey(d => d.IdGrupo); entity.HasOne(d => d.IdTutorNavigation).WithMany(p => p.Tutorado);", "IdGrupo", null, null, "IdGrupoNavigation,IdTutorNavigation")]
    [InlineData("entity.HasKey(e => new { e.IdAlumno, e.IdGrupo });", "IdGrupo", null, null, "")]
    // Calls chained on Entity<T>(), outside a lambda.
    [InlineData("modelBuilder.Entity<Alumno>().Property(e => e.IdGrupo).HasComment(\"Grupo\"); modelBuilder.Entity<Alumno>().HasOne(d => d.IdGrupoNavigation).WithMany(p => p.Alumno).HasForeignKey(d => d.IdGrupo);", "IdGrupo", null, "Grupo", "IdGrupoNavigation")]
    public void AnalyzeSolution_ReadsTheFluentPatterns(string configuracion, string campo, int? maxLength, string? comentario, string navegaciones)
    {
        // Bare statements are wrapped in an Entity<Alumno> lambda; cases that start with
        // modelBuilder are used as written.
        if (!configuracion.StartsWith("modelBuilder")) configuracion = $"modelBuilder.Entity<Alumno>(entity => {{ {configuracion} }});";
        string carpeta = Directory.CreateTempSubdirectory("escuela").FullName;
        // A minimal SDK project file beside the source is all the analyzer is given to find the
        // folder's classes.
        File.WriteAllText(Path.Combine(carpeta, "Escuela.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\" />");
        // With $$, single braces stay literal and {{configuracion}} is the only hole. Grupo lets
        // IdGrupoNavigation resolve, while Otro.Cliente has no scanned class.
        File.WriteAllText(Path.Combine(carpeta, "Modelos.cs"), $$"""
            namespace Escuela.Models;
            public class Grupo { public int IdGrupo { get; set; } public ICollection<Alumno> Alumno { get; set; } }
            public class Alumno { public int IdAlumno { get; set; } public int IdGrupo { get; set; } public string Nombre { get; set; } public Grupo IdGrupoNavigation { get; set; } }
            public class EscuelaContext : DbContext
            {
                public DbSet<Alumno> Alumno { get; set; }
                public DbSet<Grupo> Grupo { get; set; }
                public DbSet<Otro.Cliente> Cliente { get; set; }
                protected override void OnModelCreating(ModelBuilder modelBuilder)
                {
                    {{configuracion}}
                }
            }
            """);

        var tablas = SolutionAnalyzer.AnalyzeSolution(Path.Combine(carpeta, "Escuela.csproj")).Single().Tables;
        // A DbSet of a class that was not scanned is listed, and the scan goes on.
        Assert.Equal(new[] { "Alumno", "Grupo", "Cliente" }, tablas.Select(o => o.Display));
        // Alumno is the first DbSet, so First takes it.
        var alumno = tablas.First();
        var field = alumno.Fields.Single(o => o.Name == campo);

        // MaxLength is 0 when no length is configured.
        Assert.Equal(maxLength ?? 0, field.MaxLength);
        // HasComment text is stored in DescriptionProperties, keyed by property name; it is null
        // when the field has no comment.
        Assert.Equal(comentario, alumno.DescriptionProperties.GetValueOrDefault(campo));
        // The fourth case shows that a HasOne without HasForeignKey still adds a relation; the
        // fifth keeps both relations in declaration order.
        Assert.Equal(navegaciones, string.Join(",", alumno.Relations.Select(o => o.Navigation)));
        // Only the composite HasKey case marks IdGrupo as a key, so each member of the anonymous
        // object counts.
        Assert.Equal(configuracion.Contains("HasKey"), field.IsPrimaryKey);
        // Without HasForeignKey or [ForeignKey] the relation has no key, so the field is no foreign key.
        Assert.Equal(configuracion.Contains("HasForeignKey"), field.IsForeignKey);
    }
}
