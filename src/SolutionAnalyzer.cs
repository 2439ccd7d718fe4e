/*
 * Builds an in-memory model of a project's Entity Framework contexts from source text alone, using
 * Roslyn syntax trees without compiling anything. AnalyzeSolution first scans every .cs file under
 * the project file's folder. It records each DbContext subclass with its DbSet tables and stores
 * every other class's properties in the static Clases map under "ProjectName-ClassName". For each
 * context it then creates one Field per entity property from the fluent calls in OnModelCreating,
 * and afterwards merges data-annotation attributes onto those fields; each pass ends by linking
 * foreign-key fields to the columns of the related table. The two passes must run in that order,
 * since the second looks up and amends the fields and key lists the first creates, and nothing in
 * this class clears Clases between calls.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Humanizer;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using MiroTro.Shared;

namespace MiroTro
{

    /// <summary>
    /// Has only static members; results come back through the collection returned by
    /// AnalyzeSolution and through the shared Clases map.
    /// </summary>
    public class SolutionAnalyzer
    {
        /// <summary>
        /// Keyed by project name, a hyphen and class name, for example "Shop-Order". Each value
        /// maps a property name to its type text without any nullable '?', its syntax kind and its
        /// parsed attributes. AnalyzeDbContexts fills it, and both passes read it to decide which
        /// tables get fields and which property types count as navigations.
        /// </summary>
        public static Dictionary<string, Dictionary<string, (string Type, SyntaxKind Kind, Atributos Atributos)>> Clases { get; set; } = new Dictionary<string, Dictionary<string, (string Type, SyntaxKind Kind, Atributos Atributos)>>();

        /// <summary>
        /// Returns an empty collection when ProjectPath is not an existing file. Contexts are
        /// finished one at a time, each with the fluent pass before the attribute pass.
        /// </summary>
        public static ObservableCollection<Contexto> AnalyzeSolution(string ProjectPath)
        {
            ObservableCollection<Contexto> proyectos = new ObservableCollection<Contexto>();

            AnalyzeDbContexts(ProjectPath, proyectos);

            foreach (var contexto in proyectos)
            {
                // The order matters: this call creates the Fields and assigns the table's key,
                // length and comment collections, which the attribute pass then looks up and
                // extends.
                ProcessContextTablesWithOutAnnotations(contexto);
                ProcessContextTablesWithAnnotations(contexto);
            }

            return proyectos;
        }

        /// <summary>
        /// Second pass: merges data-annotation attributes, as parsed into Atributos, onto the
        /// fields of each table whose class has an entry in Clases; other tables are left alone.
        /// Fluent values win for headers and for lengths already set, while a [Key] attribute can
        /// only add a primary key.
        /// </summary>
        private static void ProcessContextTablesWithAnnotations(Contexto contexto)
        {
            foreach (var table in contexto.Tables)
            {
                if (Clases.TryGetValue(contexto.ProjectName + '-' + table.ClassName, out var campos))
                {
                    foreach (var campo in campos)
                    {
                        var field = table.Fields.FirstOrDefault(o => o.Name == campo.Key);
                        if (field != null)
                        {
                            // A [ForeignKey] on one property names another. For example,
                            // [ForeignKey("CustomerId")] on Customer marks the CustomerId field,
                            // and a name with no matching field is ignored.
                            if (!string.IsNullOrEmpty(campo.Value.Atributos?.ForeignKey))
                            {
                                var fieldFk = table.Fields.FirstOrDefault(o => o.Name == campo.Value.Atributos?.ForeignKey);
                                if (fieldFk != null)
                                {
                                    fieldFk.IsForeignKey = true;
                                }
                            }
                            // IsPrimaryKey is only raised here, never cleared, so a key listed in
                            // HasKey stays a key even without [Key].
                            if (!field.IsPrimaryKey && field.IsPrimaryKey != (campo.Value.Atributos?.IsKey ?? false)) field.IsPrimaryKey = campo.Value.Atributos?.IsKey ?? false;
                            // The header is rebuilt the way the first pass builds it: the
                            // HasComment text if there is one, otherwise the property name passed
                            // through Humanizer.
                            if (field.Header != (table.DescriptionProperties?.GetValueOrDefault(campo.Key) ?? campo.Key.Humanize().Humanize()))
                            {
                                field.Header = (table.DescriptionProperties?.GetValueOrDefault(campo.Key) ?? campo.Key.Humanize().Humanize());
                            }
                            // Only a missing length is replaced: 0, or null for a table with no
                            // fluent configuration.
                            if ((field.MaxLength ?? 0) == 0) field.MaxLength = campo.Value.Atributos?.MaxLength;
                        }
                        else
                        {
                            // This is reached only for a property that has no Field yet. Names
                            // starting with "id" stay Only_Grid unless the property names itself
                            // as its foreign key.
                            field = new Field(table)
                            {
                                Name = campo.Key,
                                Type = campo.Value.Type,
                                Header = table.DescriptionProperties?.GetValueOrDefault(campo.Key) ?? campo.Key.Humanize().Humanize(),
                                MaxLength = campo.Value.Atributos?.MaxLength,
                                TipoVariable = campo.Value.Kind switch
                                {
                                    SyntaxKind.IdentifierName when Clases.ContainsKey(contexto.ProjectName + '-' + campo.Value.Type) => eTipoVariable.Navegación,
                                    SyntaxKind.GenericName => eTipoVariable.Lista,
                                    _ => eTipoVariable.Propiedad
                                },
                                IsForeignKey = campo.Value.Atributos?.ForeignKey == campo.Key,
                                IsPrimaryKey = campo.Value.Atributos?.IsKey ?? false,
                                Scope = campo.Key.ToLower().StartsWith("id") && campo.Value.Atributos?.ForeignKey != campo.Key ? eScope.Only_Grid : eScope.Grid_And_Edit
                            };
                            table.Fields.Add(field);
                        }

                        //clave primaria del contexto
                        if (!(table.PrimaryKeys?.Contains(campo.Key) ?? false))
                        {
                            // Nothing is recorded when PrimaryKeys is null, which is the case when
                            // OnModelCreating gave no configuration for this entity, because the
                            // first pass copied that null onto the table.
                            if (campo.Value.Atributos?.IsKey ?? false) table.PrimaryKeys?.Add(campo.Key);
                        }
                        //longitud maxima del campo
                        if (!(table.HasMaxLength?.ContainsKey(campo.Key) ?? false))
                        {
                            // As with keys, attribute lengths are only added when the first pass
                            // set a HasMaxLength dictionary, and a length already taken from
                            // fluent HasMaxLength is kept.
                            if (campo.Value.Atributos?.MaxLength != 0) table.HasMaxLength?.Add(campo.Key, campo.Value.Atributos?.MaxLength ?? 0);
                        }

                    }
                }
            }
            // Run again so that ForeignKey and InverseProperty attributes can fill relation parts
            // that the fluent code left empty.
            UpdateContextRelations(contexto);
        }

        /// <summary>
        /// Links each relation from fluent configuration to its foreign-key field and offers that
        /// field the plain columns of the related table. A relation matches when its Navigation
        /// equals a property name of the table's class. Values already present are kept, and only
        /// empty ones are filled from attributes.
        /// </summary>
        private static void UpdateContextRelations(Contexto contexto)
        {
            // The same list instance is given to every field left with no navigation columns, so a
            // change made through one field shows in all of them.
            var _fields = new List<string> { "None" };
            foreach (var table in contexto.Tables)
            {
                if (Clases.TryGetValue(contexto.ProjectName + '-' + table.ClassName, out var campos))
                {
                    foreach (var campo in campos)
                    {
                        var relation = table.Relations?.FirstOrDefault(o => o.Navigation == campo.Key);
                        if (relation != null)
                        {
                            if (string.IsNullOrEmpty(relation.NavigationInverse)) relation.NavigationInverse = campo.Value.Atributos?.InverseProperty ?? "";
                            if (string.IsNullOrEmpty(relation.ForeignKey)) relation.ForeignKey = campo.Value.Atributos?.ForeignKey ?? "";
                            var field = table.Fields.FirstOrDefault(o => o.Name == relation.ForeignKey);
                            if (field != null)
                            {
                                field.IsForeignKey = true;
                                // The field named as foreign key becomes editable, even when its
                                // "id" prefix made the first pass give it Only_Grid.
                                field.Scope = eScope.Grid_And_Edit;
                                // This is the same Clases entry as above, so campo.Key is always
                                // present in it.
                                if (Clases.TryGetValue(contexto.ProjectName + '-' + table.ClassName, out var camposForenkeys))
                                {
                                    // This is the navigation's declared type text, for example
                                    // "Customer" (also for "Customer?"). It must equal a table's
                                    // ClassName exactly.
                                    string typeNavigation = camposForenkeys[campo.Key].Type;
                                    var tableNavigation = contexto.Tables.FirstOrDefault(o => o.ClassName == typeNavigation);
                                    // Candidate display columns are the related table's plain
                                    // scalar fields other than its keys; navigations and
                                    // collections are left out.
                                    var fieldsNavigation = tableNavigation?.Fields.Where(o => o.TipoVariable == eTipoVariable.Propiedad && !o.IsPrimaryKey);
                                    if (fieldsNavigation != null)
                                    {
                                        // Union also drops duplicate names. For example, a
                                        // Customer table with fields Id (key), Name and Email
                                        // gives ["None", "Name", "Email"], and "Name" is selected
                                        // below.
                                        field.FieldsNavigation = _fields.Union(fieldsNavigation.Select(o => o.Name).ToList()).ToList();
                                        // With no such column the choice stays "None".
                                        field.FieldsNavigationSelected = field.FieldsNavigation.Skip(1).FirstOrDefault() ?? "None";
                                    }
                                    else
                                    {
                                        // No table carries the navigation's class name, so only
                                        // "None" is offered.
                                        field.FieldsNavigation = _fields;
                                        field.FieldsNavigationSelected = "None";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First pass: turns each table's fluent configuration and its class's property list in
        /// Clases into one Field per property. It also stores the configuration's relations, keys,
        /// lengths and comments on the table. Tables whose class has no Clases entry get no fields,
        /// and their collections are left unassigned.
        /// </summary>
        private static void ProcessContextTablesWithOutAnnotations(Contexto contexto)
        {
            var _fields = new List<string> { "None" };

            foreach (var table in contexto.Tables)
            {
                // The context's source file is read and parsed again for each table; a null result
                // leaves the table's four collections null below.
                var navigationConfiguration = AnalyzeOnModelCreatingOfEntity(contexto, table);

                if (Clases.TryGetValue(contexto.ProjectName + '-' + table.ClassName, out var campos))
                {
                    table.Relations = navigationConfiguration?.Relations;
                    table.PrimaryKeys = navigationConfiguration?.PrimaryKeys;
                    table.HasMaxLength = navigationConfiguration?.MaxLengthProperties;
                    table.DescriptionProperties = navigationConfiguration?.DescriptionProperties;

                    foreach (var campo in campos)
                    {
                        // IsForeignKey is set when any HasOne relation names this property in
                        // HasForeignKey, and IsPrimaryKey when HasKey lists it. Names starting
                        // with "id" in any case, such as "Id" or "IdCliente", get Only_Grid;
                        // UpdateContextRelations moves foreign keys back to Grid_And_Edit.
                        var field = new Field(table)
                        {
                            Name = campo.Key,
                            Type = campo.Value.Type,
                            Header = table.DescriptionProperties?.GetValueOrDefault(campo.Key) ?? campo.Key.Humanize().Humanize(),
                            MaxLength = table.HasMaxLength?.GetValueOrDefault(campo.Key),
                            TipoVariable = campo.Value.Kind switch
                            {
                                SyntaxKind.IdentifierName when Clases.ContainsKey(contexto.ProjectName + '-' + campo.Value.Type) => eTipoVariable.Navegación,
                                SyntaxKind.GenericName => eTipoVariable.Lista,
                                _ => eTipoVariable.Propiedad
                            },
                            IsForeignKey = navigationConfiguration?.Relations.Any(o => o.ForeignKey == campo.Key) ?? false,
                            IsPrimaryKey = navigationConfiguration?.PrimaryKeys.Contains(campo.Key) ?? false,
                            Scope = campo.Key.ToLower().StartsWith("id") ? eScope.Only_Grid : eScope.Grid_And_Edit
                        };

                        table.Fields.Add(field);
                    }
                }

            }
            // Each field starts with only "None" to choose from; UpdateContextRelations then
            // replaces this for foreign-key fields whose related table is found.
            foreach (var table in contexto.Tables)
            {
                foreach (var field in table.Fields)
                {
                    field.FieldsNavigation = _fields;
                    field.FieldsNavigationSelected = "None";
                }
            }
            UpdateContextRelations(contexto);
        }

        /// <summary>
        /// Collects the fluent configuration of one entity from the context class's OnModelCreating
        /// method. Returns null when the context file is gone, when no class of that name is in it,
        /// when it has no OnModelCreating, or when no Entity&lt;T&gt; call names the table's class.
        /// Only the context's own file is read, so configuration kept in other files or classes is
        /// not seen.
        /// </summary>
        private static NavigationConfiguration? AnalyzeOnModelCreatingOfEntity(Contexto contexto, Table tabla)
        {
            if (!File.Exists(contexto.ClassPath)) return null;
            NavigationConfiguration navigationConfiguration = new NavigationConfiguration();

            string code = File.ReadAllText(contexto.ClassPath);
            var tree = CSharpSyntaxTree.ParseText(code);
            var root = tree.GetCompilationUnitRoot();

            var classDeclaration = root.DescendantNodes()
                    .OfType<ClassDeclarationSyntax>()
                    .FirstOrDefault(o => o.Identifier.Text == contexto.ClassName);

            if (classDeclaration == null) return null;

            var dbModelMethod = classDeclaration.Members.OfType<MethodDeclarationSyntax>()
                .FirstOrDefault(m => m.Identifier.Text == "OnModelCreating");

            if (dbModelMethod == null) return null;

            // Every Entity<T> call for the class is read, each with the whole statement it starts,
            // so calls chained on Entity<T>() are read as well as those inside its lambda.
            var modelBuilderInvocations = dbModelMethod.DescendantNodes()
                .OfType<InvocationExpressionSyntax>()
                .Where(i => i.Expression is MemberAccessExpressionSyntax memberAccess && memberAccess.Name.Identifier.Text == "Entity")
                .Where(i => GetEntityName(i) == tabla.ClassName).ToList();

            if (modelBuilderInvocations.Count == 0) return null;
            // Several Entity<T> calls for the same class all add into this one configuration.
            // Where the Entity call is not inside an expression statement whose expression is an
            // invocation, only the Entity call itself is read.
            modelBuilderInvocations.ForEach(i => AnalyzeModelBuilderInvocation(i.FirstAncestorOrSelf<ExpressionStatementSyntax>()?.Expression as InvocationExpressionSyntax ?? i, navigationConfiguration));

            return navigationConfiguration;
        }

        /// <summary>
        /// Records a Contexto for each class in any .cs file under the project folder whose base
        /// list has the exact text "DbContext", skipping a project and class pair already present.
        /// Unlike AnalyzeDbContexts, it sets no namespace, model folder or tables.
        /// </summary>
        private static void CheckForDbContext(string projectPath, ObservableCollection<Contexto> proyectos)
        {

            if (!File.Exists(projectPath))
                return;

            // The search starts at the folder holding the project file and covers all its
            // subfolders.
            string projectDirectory = Path.GetDirectoryName(projectPath);
            string[] files = Directory.GetFiles(projectDirectory, "*.cs", SearchOption.AllDirectories);

            foreach (string file in files)
            {
                string code = File.ReadAllText(file);

                var tree = CSharpSyntaxTree.ParseText(code);
                var root = tree.GetCompilationUnitRoot();

                var classDeclarations = root.DescendantNodes().OfType<ClassDeclarationSyntax>();
                foreach (var classDeclaration in classDeclarations)
                {
                    if (classDeclaration.BaseList != null)
                    {
                        foreach (var baseType in classDeclaration.BaseList.Types)
                        {
                            // Buscar clases que hereden de DbContext
                            if (baseType.ToString() == "DbContext")
                            {
                                Contexto proyecto = new Contexto
                                {
                                    ProjectName = Path.GetFileNameWithoutExtension(projectPath),
                                    ProjectPath = projectPath,
                                    ClassName = classDeclaration.Identifier.Text,
                                    ClassPath = file
                                };
                                if (!proyectos.Any(o => o.ProjectName == proyecto.ProjectName && o.ClassName == proyecto.ClassName))
                                {
                                    proyectos.Add(proyecto);
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Makes two passes over the same files. The first maps each class name to a file that
        /// declares it, so that the second can set TablePath for DbSet types declared anywhere in
        /// the project, whatever the file order.
        /// </summary>
        private static void AnalyzeDbContexts(string projectPath, ObservableCollection<Contexto> contextos)
        {
            // A failure in one file ends the whole scan and reaches the caller.
            if (!File.Exists(projectPath))
                return;

            string projectDirectory = Path.GetDirectoryName(projectPath);
            // Every .cs file below the project folder is parsed, including any in build output
            // subfolders.
            string[] files = Directory.GetFiles(projectDirectory, "*.cs", SearchOption.AllDirectories);

            Dictionary<string, string> ClassFilenames = new();
            string ProyectName = Path.GetFileNameWithoutExtension(projectPath);
            foreach (string file in files)
            {
                string code = File.ReadAllText(file);

                var tree = CSharpSyntaxTree.ParseText(code);
                var root = tree.GetCompilationUnitRoot();

                var classDeclarations = root.DescendantNodes().OfType<ClassDeclarationSyntax>();
                foreach (var classDeclaration in classDeclarations)
                {
                    // TryAdd keeps the first file found for a name, so a partial class split over
                    // several files points to whichever file the directory listing returned first.
                    ClassFilenames.TryAdd(classDeclaration.Identifier.Text, file);
                }
            }
            // Second pass: each class is either a context, whose DbSet properties become tables,
            // or any other class, whose properties go into Clases.
            foreach (string file in files)
            {
                string code = File.ReadAllText(file);

                var tree = CSharpSyntaxTree.ParseText(code);
                var root = tree.GetCompilationUnitRoot();

                var classDeclarations = root.DescendantNodes().OfType<ClassDeclarationSyntax>();

                foreach (var classDeclaration in classDeclarations)
                {
                    if (IsDbContextClass(classDeclaration))
                    {
                        // A context split into partial declarations is recorded once, and the
                        // DbSet properties of each declaration are added to the same Contexto.
                        var contexto = contextos.FirstOrDefault(o => o.ProjectName == ProyectName && o.ClassName == classDeclaration.Identifier.Text);
                        var Namespace = string.Empty;
                        var ModelosFolder = string.Empty;
                        if (contexto == null)
                        {
                            // Namespace and model folder are the first two dotted parts of the
                            // namespace, so "Shop.Data.Contexts" gives "Shop" and "Data". A block
                            // namespace is read when the file-scoped one is missing or has no dot,
                            // and a single-part name such as "Shop" leaves the folder empty.
                            var _nameSpace = root.DescendantNodes().OfType<FileScopedNamespaceDeclarationSyntax>().FirstOrDefault()?.Name.ToString();
                            if (_nameSpace?.Contains(".") ?? false)
                            {
                                Namespace = _nameSpace?.Split(".")[0] ?? "";
                                ModelosFolder = _nameSpace?.Split(".")[1] ?? "";
                            }
                            else
                            {
                                _nameSpace = root.DescendantNodes().OfType<NamespaceDeclarationSyntax>().FirstOrDefault()?.Name.ToString();
                                if (_nameSpace?.Contains(".") ?? false)
                                {
                                    Namespace = _nameSpace?.Split(".")[0] ?? "";
                                    ModelosFolder = _nameSpace?.Split(".")[1] ?? "";
                                }
                                else
                                {
                                    Namespace = _nameSpace ?? "";
                                    ModelosFolder = "";
                                }

                            }
                            contexto = new Contexto
                            {
                                ProjectName = ProyectName,
                                ProjectPath = projectPath,
                                Namespace = Namespace,
                                ModelFolder = ModelosFolder,
                                ClassName = classDeclaration.Identifier.Text,
                                ClassPath = file,
                            };
                            contextos.Add(contexto);
                        }

                        // For example, DbSet<Order> Orders gives a table with ClassName "Order"
                        // and DBSetName "Orders".
                        var dbSetProperties = GetDbSetProperties(classDeclaration);

                        if (dbSetProperties.Count > 0)
                        {
                            // TablePath stays empty when no class with that exact name was
                            // scanned, for example a qualified "Models.Order".
                            contexto.Tables.AddRange(dbSetProperties.Select(o => new Table(contexto) { ClassName = o.Value, DBSetName = o.Key, TablePath = ClassFilenames.GetValueOrDefault(o.Value, "") }).ToList());
                        }
                    }
                    else
                    {
                        // Any non-context class with at least one property is stored, entity or
                        // not, which is also what lets a property typed with such a class count as
                        // a navigation.
                        var campos = GetEntityProperties(classDeclaration);
                        if (campos.Count > 0)
                        {
                            // Partial declarations of one class do not merge: whichever is read
                            // last replaces the earlier entry.
                            Clases[ProyectName + '-' + classDeclaration.Identifier.Text] = campos;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches only a base type written exactly as "DbContext", so a qualified name or a
        /// generic base such as IdentityDbContext&lt;User&gt; is not detected.
        /// </summary>
        private static bool IsDbContextClass(ClassDeclarationSyntax classDeclaration)
        {
            return classDeclaration.BaseList?.Types.Any(t => t.ToString() == "DbContext") ?? false;
        }

        /// <summary>
        /// Maps each property whose type is written as DbSet&lt;T&gt; to the text of T. Only
        /// properties declared directly in this class are read, not fields and not members of base
        /// classes.
        /// </summary>
        private static Dictionary<string, string> GetDbSetProperties(ClassDeclarationSyntax classDeclaration)
        {
            Dictionary<string, string> dbSetProperties = new Dictionary<string, string>();
            var properties = classDeclaration.Members
                .OfType<PropertyDeclarationSyntax>();

            foreach (var property in properties)
            {
                if (property.Type is GenericNameSyntax genericName && genericName.Identifier.Text == "DbSet")
                {
                    var typeName = genericName.TypeArgumentList.Arguments.FirstOrDefault();
                    if (typeName != null)
                    {
                        dbSetProperties[property.Identifier.Text] = typeName.ToString();
                    }
                }
            }
            return dbSetProperties;
        }

        /// <summary>
        /// Reads every property declared in the class, whatever its accessibility or modifiers,
        /// keyed by name; its attribute lists are handed to Atributos to parse.
        /// </summary>
        private static Dictionary<string, (string Type, SyntaxKind Kind, Atributos Atributos)> GetEntityProperties(ClassDeclarationSyntax classDeclaration)
        {
            Dictionary<string, (string Type, SyntaxKind Kind, Atributos Atributos)> entityProperties = new();
            var properties = classDeclaration.Members.OfType<PropertyDeclarationSyntax>();
            foreach (var property in properties)
            {
                // The kind drives TipoVariable. "Customer" is an IdentifierName, giving
                // Navegación when it is one of the project's scanned classes; any other named
                // type, such as DateTime, gives Propiedad.
                // "ICollection<Order>" is a GenericName, giving Lista. int and string are
                // predefined types, giving Propiedad. A nullable type such as "Customer?" or
                // "int?" is read by its element type.
                var type = property.Type is NullableTypeSyntax nullable ? nullable.ElementType : property.Type;
                entityProperties[property.Identifier.Text] = (type.ToString(), type.Kind(), new Atributos(property.AttributeLists));
            }
            return entityProperties;
        }

        /// <summary>
        /// Adds the keys, lengths, comments and relations found in one Entity&lt;T&gt; statement to
        /// navigationConfiguration. Lengths, comments and relations are recognised from source text
        /// with regular expressions, so their lambdas must read like "x =&gt; x.Name", with one
        /// space on each side of the arrow. HasKey reads any lambda argument.
        /// </summary>
        private static void AnalyzeModelBuilderInvocation(InvocationExpressionSyntax invocation, NavigationConfiguration navigationConfiguration)
        {
            // Only calls with a receiver, such as modelBuilder.Entity<T>(...), are scanned.
            if (invocation.Expression is not MemberAccessExpressionSyntax) return;

            // This includes every call nested in the Entity block or chained on it, in source order.
            var descendantInvocations = invocation.DescendantNodesAndSelf().OfType<InvocationExpressionSyntax>().ToList();
            foreach (var descendantNode in descendantInvocations)
            {
                if (descendantNode.Expression is MemberAccessExpressionSyntax descendantMemberAccess)
                {
                    var descendantMethodName = descendantMemberAccess.Name.Identifier.Text;
                    // Property calls carry no data of their own; the HasMaxLength and HasComment
                    // calls chained after them are read with their Property(...) receiver in the
                    // text.
                    if (descendantMethodName == "Property") continue;

                    if (descendantMethodName == "HasKey")
                    {
                        // For example, HasKey(e => new { e.OrderId, e.Line }) adds OrderId and
                        // Line.
                        navigationConfiguration.PrimaryKeys.AddRange(GetArgumentNames(descendantMemberAccess.Parent as InvocationExpressionSyntax));
                    }
                    if (descendantMethodName == "HasMaxLength")
                    {
                        // Parent is the HasMaxLength invocation, whose text includes the chain
                        // before it, so "entity.Property(e => e.Name).HasMaxLength(50)" gives Name
                        // with 50.
                        var method = descendantMemberAccess?.Parent?.ToString();
                        if (method != null)
                        {
                            var pattern = @"Property\(\w+ => \w+\.(\w+)\)\s*\.HasMaxLength\((\d+)\)";
                            var regex = new Regex(pattern, RegexOptions.Singleline);
                            var match = regex.Match(method);
                            if (match.Success && match.Groups.Count == 3)
                            {
                                navigationConfiguration.MaxLengthProperties.Add(match.Groups[1].Value, int.Parse(match.Groups[2].Value));
                            }
                        }
                    }
                    if (descendantMethodName == "HasComment")
                    {
                        // With an optional HasMaxLength in between, "Property(e =>
                        // e.Name).HasMaxLength(50).HasComment("Customer name")" gives Name with
                        // "Customer name", which later becomes the column header.
                        var method = descendantMemberAccess?.Parent?.ToString();
                        if (method != null)
                        {
                            // The greedy (.*) runs to the last quote and parenthesis in the text,
                            // which closes the HasComment call because that call ends the text.
                            var pattern = @"Property\(\w+ => \w+\.(\w+)\)\s*(?:\.HasMaxLength\(\d+\)\s*)?\.HasComment\(\""(.*)\""\)";
                            var regex = new Regex(pattern, RegexOptions.Singleline);
                            var match = regex.Match(method);
                            if (match.Success && match.Groups.Count == 3)
                            {
                                navigationConfiguration.DescriptionProperties.Add(match.Groups[1].Value, match.Groups[2].Value);
                            }
                        }
                    }
                    if (descendantMethodName == "HasOne")
                    {
                        // The statement that holds HasOne(...), as in
                        // HasOne(...).WithMany(...).HasForeignKey(...), with or without the last call.
                        var method = descendantNode.FirstAncestorOrSelf<StatementSyntax>()?.ToString();
                        if (method != null)
                        {
                            // For example, "HasOne(d => d.Customer).WithMany(p =>
                            // p.Orders).HasForeignKey(d => d.CustomerId)" gives Navigation
                            // Customer, NavigationInverse Orders and ForeignKey CustomerId.
                            // Without HasForeignKey, the unmatched third group yields an empty
                            // ForeignKey. Chains such as HasOne(...).WithOne(...) or those
                            // starting with HasMany are not matched.
                            var pattern = @"HasOne\(\w+ => \w+\.(\w+)\)\s*\.WithMany\(\w+ => \w+\.(\w+)\)(?:\s*\.HasForeignKey\(\w+ => \w+\.(\w+)\))?";
                            var regex = new Regex(pattern, RegexOptions.Singleline);
                            var match = regex.Match(method);
                            if (match.Success && match.Groups.Count == 4)
                            {
                                RelationsConfiguration relations = new RelationsConfiguration
                                {
                                    Navigation = match.Groups[1].Value,
                                    NavigationInverse = match.Groups[2].Value,
                                    ForeignKey = match.Groups[3].Value
                                };
                                navigationConfiguration.Relations.Add(relations);
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Returns the member names used inside the lambda arguments of a call such as HasKey; a
        /// null invocation gives an empty list.
        /// </summary>
        private static List<string> GetArgumentNames(InvocationExpressionSyntax? invocation)
        {
            if (invocation == null) return new List<string>();
            // The lambda body "x.Id" gives "Id", and "new { x.Id, x.Line }" gives both. Arguments
            // that are not lambdas are dropped.
            return invocation.ArgumentList.Arguments
                .SelectMany(arg => arg.Expression is LambdaExpressionSyntax lambda ? lambda.Body.DescendantNodesAndSelf().OfType<MemberAccessExpressionSyntax>().Select(o => o.Name.Identifier.Text) : [])
                .Where(name => !string.IsNullOrEmpty(name))
                .ToList();
        }

        /// <summary>
        /// Returns the type-argument text of the first generic name inside the call, which for
        /// modelBuilder.Entity&lt;Order&gt;(...) is "Order". It must equal the DbSet type text
        /// exactly, so Entity&lt;Models.Order&gt; does not match a table whose ClassName is
        /// "Order". A call with no generic name gives an empty string.
        /// </summary>
        private static string GetEntityName(InvocationExpressionSyntax invocation)
        {
            var genericType = invocation.DescendantNodes().OfType<GenericNameSyntax>().FirstOrDefault();
            return genericType?.TypeArgumentList.Arguments.ToString() ?? "";
        }
    }
}
