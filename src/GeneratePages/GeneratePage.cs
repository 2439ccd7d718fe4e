/*
 * Generates Razor maintenance pages for one table by filling text templates from Plantillas
 * through placeholder replacement, then writes the results under the project's
 * Pages/Mantenimientos folder. CrearArchivos uses the field scopes to decide whether a grid, an
 * edit page or both are needed, then calls the grid and edit builders. The grid builder collects
 * one column line per grid field. Depending on the table's layout, it then embeds each checked
 * child table as a sub grid, either inline or inside tabs. Building each sub grid also writes that
 * child's own grid files and, when the child has editable properties, its edit files. Every
 * builder reads the two fields set in the constructor, and none changes them.
 */
using Humanizer;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MiroTro.GeneratePages
{
    /// <summary>
    /// One instance holds the project context and the chosen table and produces all files for that
    /// table.
    /// </summary>
    public class GeneratePage
    {
        /// <summary>
        /// Supplies the namespace, model folder, context class name, project path and list of
        /// tables used by every template.
        /// </summary>
        private Contexto Contexto;
        /// <summary>
        /// Table whose pages are built; its Fields, Relations, Layout, ChildList and SubTables
        /// drive the output.
        /// </summary>
        private Table SelectedTable;

        public GeneratePage(Contexto contexto, Table selectedTable)
        {
            Contexto = contexto;
            SelectedTable = selectedTable;
        }
        /// <summary>
        /// The grid is built before the edit page. The grid's read-only flag depends on whether any
        /// edit fields exist.
        /// </summary>
        public void CrearArchivos()
        {
            // Scopes are read from every context table with the same class name, not only from
            // SelectedTable. Only Propiedad fields count.
            bool HayGrid = Contexto.Tables.Where(o => o.ClassName == SelectedTable.ClassName).SelectMany(o => o.Fields.Where(e => e.TipoVariable == eTipoVariable.Propiedad)).Any(o => o.Scope == eScope.Grid_And_Edit || o.Scope == eScope.Only_Grid);
            bool HayEdicion = Contexto.Tables.Where(o => o.ClassName == SelectedTable.ClassName).SelectMany(o => o.Fields.Where(e => e.TipoVariable == eTipoVariable.Propiedad)).Any(o => o.Scope == eScope.Grid_And_Edit || o.Scope == eScope.Only_Edit);

            // Names of the checked children. A child becomes a sub grid only if a SubTables entry
            // has that class name.
            List<string> childs = SelectedTable.ChildList
                .Where(o => o.IsChecked).Select(o => o.Name).ToList();


            List<Table> subGrids = SelectedTable.SubTables.Where(o => childs.Contains(o.ClassName)).ToList();


            //Crear la pagina razor
            if (HayGrid)
            {
                CrearGridRazor(subGrids); //Grid de Mantenimiento
                CrearGridCSharp(HayEdicion);
            }

            // A table whose properties are all Only_Grid gets no edit page, and its grid is marked
            // read-only.
            if (HayEdicion)
            {
                CrearEditRazor();
                CrearEditCSharp();
            }

        }

        /// <summary>
        /// Builds the main grid page Mant{name}.razor and returns that component name. When the
        /// template is missing, it writes nothing and returns an empty string.
        /// </summary>
        private string CrearGridRazor(List<Table> SubGrids)
        {
            string? plantilla = Plantillas.Grid_Razor;
            if (plantilla != null)
            {
                // Underscores are dropped and the result is lowercased, so Order_Line gives the
                // route mantorderline.
                plantilla = plantilla.Replace("{{ruta}}", "mant" + SelectedTable.ClassName.Replace("_", "").ToLower());
                plantilla = plantilla.Replace("{{Titulo}}", (SelectedTable.ClassName.Humanize().Humanize()));
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{Tabla}}", SelectedTable.ClassName);
                // The main page uses H1 here; sub grids use H3.
                plantilla = plantilla.Replace("{{H1}}", "H1");

                StringBuilder sb = new StringBuilder();
                foreach (var item in SelectedTable.Fields)
                {
                    if (item.TipoVariable == eTipoVariable.Propiedad && (item.Scope == eScope.Grid_And_Edit || item.Scope == eScope.Only_Grid))
                    {
                        AgregarColumna(sb, item, SelectedTable);
                    }
                }

                //line break and remove dont break space
                sb.Remove(sb.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                // Each AgregarColumna call ends its line with a newline, and the Remove above
                // trims only the last one. It expects at least one column, because on an empty
                // builder the start index would be negative.
                plantilla = plantilla.Replace("{{Columnas}}", sb.ToString());

                // Any layout outside these three cases leaves {{Template}} and {{GridDetails}} in
                // the output.
                switch (SelectedTable.Layout)
                {
                    case eLayout.Simple:
                        plantilla = plantilla.Replace("{{Template}}", "").Replace("{{GridDetails}}", "");
                        break;
                    case eLayout.Hierarchical:
                        // ProcessSubGrids already fills both {{Template}} and {{GridDetails}}, so
                        // the Replace that follows only clears whatever is left over.
                        ProcessSubGrids(SubGrids, ref plantilla, ref sb, SelectedTable.Layout);
                        plantilla = plantilla.Replace("{{GridDetails}}", "");
                        break;
                    case eLayout.Details:
                        // Details puts sub grids into {{GridDetails}}, so the leftover
                        // {{Template}} is cleared.
                        ProcessSubGrids(SubGrids, ref plantilla, ref sb, SelectedTable.Layout);
                        plantilla = plantilla.Replace("{{Template}}", "");
                        break;
                    default:
                        break;
                }

                // CrearSubGrid has already written the sub grid files during ProcessSubGrids, so
                // the main page is written after them.
                WriteArchivo("Mant" + SelectedTable.ClassName.Replace("_", "") + ".razor", plantilla);
                return "Mant" + SelectedTable.ClassName.Replace("_", "");

            }
            else
                return "";

        }

        /// <summary>
        /// Fills {{Template}} for Hierarchical or {{GridDetails}} for Details, and clears the other
        /// placeholder. A single sub grid is inlined; two or more become tab items inside GridTabs.
        /// sb is passed by reference and replaced with a new builder in the tab case. The caller
        /// has already inserted its columns, so they are not lost.
        /// </summary>
        private void ProcessSubGrids(List<Table> SubGrids, ref string plantilla, ref StringBuilder sb, eLayout eLayout)
        {
            string subplantilla = string.Empty;

            // With no sub grids, both placeholders are removed.
            if (SubGrids.Count > 0)
            {
                if (SubGrids.Count == 1)
                {
                    switch (eLayout)
                    {
                        case eLayout.Hierarchical:
                            subplantilla = Plantillas.GridTemplate;
                            // The tab characters indent the inlined component tag: three for
                            // Hierarchical, two for Details.
                            subplantilla = subplantilla.Replace("{{Tabs}}", "\t\t\t" + CrearSubGrid(SubGrids.First(), eLayout));
                            plantilla = plantilla.Replace("{{Template}}", subplantilla);
                            plantilla = plantilla.Replace("{{GridDetails}}", "");
                            break;
                        case eLayout.Details:
                            subplantilla = Plantillas.GridDetails;
                            subplantilla = subplantilla.Replace("{{Tabs}}", "\t\t" + CrearSubGrid(SubGrids.First(), eLayout));
                            plantilla = plantilla.Replace("{{GridDetails}}", subplantilla);
                            plantilla = plantilla.Replace("{{Template}}", "");
                            break;
                        // Other layouts leave plantilla unchanged.
                        default:
                            subplantilla = Plantillas.GridTemplate;
                            break;
                    }
                }
                else
                {
                    sb = new StringBuilder();
                    foreach (var item in SubGrids)
                    {
                        string plantillaTabItem = Plantillas.GridTabItem;
                        // Each tab is titled with the child's Display and holds its component tag.
                        // The CrearSubGrid call here also writes that child's files.
                        plantillaTabItem = plantillaTabItem.Replace("{{Header}}", item.Display);
                        plantillaTabItem = plantillaTabItem.Replace("{{Subgrid}}", CrearSubGrid(item, eLayout));

                        sb.AppendLine(plantillaTabItem);
                    }

                    //line break and remove dont break space
                    sb.Remove(sb.Length - Environment.NewLine.Length, Environment.NewLine.Length);

                    // Every tab item ended with a newline and the last one was trimmed above. With
                    // two or more sub grids, the builder is never empty.
                    string plantillaTabs = Plantillas.GridTabs;
                    plantillaTabs = plantillaTabs.Replace("{{GridTabItem}}", sb.ToString());

                    switch (eLayout)
                    {
                        case eLayout.Hierarchical:
                            subplantilla = Plantillas.GridTemplate;
                            plantilla = plantilla.Replace("{{GridDetails}}", "");
                            subplantilla = subplantilla.Replace("{{Tabs}}", plantillaTabs);
                            plantilla = plantilla.Replace("{{Template}}", subplantilla);
                            break;
                        case eLayout.Details:
                            subplantilla = Plantillas.GridDetails;
                            plantilla = plantilla.Replace("{{Template}}", "");
                            subplantilla = subplantilla.Replace("{{Tabs}}", plantillaTabs);
                            plantilla = plantilla.Replace("{{GridDetails}}", subplantilla);
                            break;
                        default:
                            subplantilla = Plantillas.GridTemplate;
                            break;
                    }
                }
            }
            else
            {
                plantilla = plantilla.Replace("{{Template}}", "");
                plantilla = plantilla.Replace("{{GridDetails}}", "");
            }

        }

        /// <summary>
        /// Crear Grids para los sub grids y devolver la estructura Razor
        /// </summary>
        private string CrearSubGrid(Table subGrid, eLayout eLayout)
        {
            // Reuses the main grid template for the child and writes MantSub{name}.razor plus its
            // code-behind. When the child has editable properties, it also writes the edit page
            // and its code-behind. It then returns the tag that embeds the child. When the
            // template is missing, it writes nothing and returns an empty string.
            string? subGridTemplate = Plantillas.Grid_Razor;
            if (subGridTemplate != null)
            {
                subGridTemplate = subGridTemplate.Replace("{{ruta}}", "mantsub" + subGrid.ClassName.Replace("_", "").ToLower());
                // The title comes from Display, not from ClassName as on the main grid.
                subGridTemplate = subGridTemplate.Replace("{{Titulo}}", (subGrid.Display.Humanize().Humanize()));
                subGridTemplate = subGridTemplate.Replace("{{Namespace}}", Contexto.Namespace);
                subGridTemplate = subGridTemplate.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                subGridTemplate = subGridTemplate.Replace("{{Tabla}}", subGrid.ClassName);
                subGridTemplate = subGridTemplate.Replace("{{H1}}", "H3");

                StringBuilder subGridColumns = new StringBuilder();
                foreach (var item in subGrid.Fields)
                {
                    if (item.TipoVariable == eTipoVariable.Propiedad && (item.Scope == eScope.Grid_And_Edit || item.Scope == eScope.Only_Grid))
                    {
                        AgregarColumna(subGridColumns, item, subGrid);
                    }
                }

                //Remove Last Line break and remove dont break space
                subGridColumns.Remove(subGridColumns.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                subGridTemplate = subGridTemplate.Replace("{{Columnas}}", subGridColumns.ToString());

                // Sub grids never nest further, so their own {{Template}} and {{GridDetails}} are
                // always emptied.
                subGridTemplate = subGridTemplate.Replace("{{Template}}", "");
                subGridTemplate = subGridTemplate.Replace("{{GridDetails}}", "");

                WriteArchivo("MantSub" + subGrid.ClassName.Replace("_", "") + ".razor", subGridTemplate);

                // Unlike CrearArchivos, editability here is read from this child's own fields
                // only.
                bool HayEdicion = subGrid.Fields.Where(o => o.TipoVariable == eTipoVariable.Propiedad).Any(o => o.Scope == eScope.Grid_And_Edit || o.Scope == eScope.Only_Edit);
                // The code-behind is always written; only the edit page and its code-behind depend
                // on HayEdicion.
                CrearSubGridCSharp(HayEdicion, subGrid);
                if(HayEdicion)
                {
                    CrearSubEditRazor(subGrid);
                    CrearSubEditCSharp(subGrid);
                }


                //crear plantilla respectiva
                string subGridTemplateResult = string.Empty;
                // Hierarchical binds the child to the row's data, and Details binds it to the
                // current record. For Order_Line under Hierarchical, the result is
                // <MantSubOrderLine Parent=data></MantSubOrderLine>. Other layouts return an empty
                // string.
                switch (eLayout)
                {
                    case eLayout.Hierarchical:
                        subGridTemplateResult = $"<MantSub{subGrid.ClassName.Replace("_", "")} Parent=data></MantSub{subGrid.ClassName.Replace("_", "")}>";
                        break;
                    case eLayout.Details:
                        subGridTemplateResult = $"<MantSub{subGrid.ClassName.Replace("_", "")} Parent=current></MantSub{subGrid.ClassName.Replace("_", "")}>";
                        break;
                }


                return subGridTemplateResult;

            }
            else
                return "";
        }

        /// <summary>
        /// Edit form for a sub grid child. It is only called after CrearSubGrid found an editable
        /// property among the same fields, so the trimming below always has a line to cut.
        /// </summary>
        private void CrearSubEditRazor(Table table)
        {
            string? plantilla = Plantillas.EditRazor;
            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{Tabla}}", table.ClassName);


                StringBuilder sb = new StringBuilder();
                foreach (var item in table.Fields.Where(o => o.TipoVariable == eTipoVariable.Propiedad).ToList())
                {
                    if (item.Scope == eScope.Grid_And_Edit || item.Scope == eScope.Only_Edit)
                    {
                        AgregarFormField(sb, table, item);
                    }
                }

                //line break and remove dont break space
                sb.Remove(sb.Length - Environment.NewLine.Length, Environment.NewLine.Length);

                plantilla = plantilla.Replace("{{Fields}}", sb.ToString());
                // The file name matches the {{ClassNameEdit}} value that CrearSubGridCSharp writes
                // into the grid code-behind.
                WriteArchivo("MantSub" + table.ClassName.Replace("_", "") + "Edit.razor", plantilla);

            }

        }

        /// <summary>
        /// Uses the same template and placeholders as CrearEditCSharp, with the MantSub prefix
        /// instead of Mant.
        /// </summary>
        private void CrearSubEditCSharp(Table table)
        {
            string? plantilla = Plantillas.EditCSharp;
            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{ClassName}}", "MantSub" + table.ClassName.Replace("_", ""));
                plantilla = plantilla.Replace("{{Tabla}}", table.ClassName);
                plantilla = plantilla.Replace("{{Context}}", Contexto.ClassName);
                WriteArchivo("MantSub" + table.ClassName.Replace("_", "") + "Edit.razor.cs", plantilla);
            }

        }

        /// <summary>
        /// Code-behind for a sub grid, linking the child to SelectedTable through {{TablaPadre}},
        /// {{IdFK}} and {{IdPadre}}.
        /// </summary>
        private void CrearSubGridCSharp(bool HayEdicion, Table table)
        {
            string? plantilla = Plantillas.GridSub_Csharp;
            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                // bool.ToString gives True or False, and lowercasing turns it into a C# literal.
                // For an editable child, !true gives False, which becomes false.
                plantilla = plantilla.Replace("{{ReadOnly}}", (!HayEdicion).ToString().ToLower());
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{ClassName}}", "MantSub" + table.ClassName.Replace("_", ""));
                plantilla = plantilla.Replace("{{Context}}", Contexto.ClassName);
                plantilla = plantilla.Replace("{{Tabla}}", table.ClassName);
                plantilla = plantilla.Replace("{{TablaPadre}}", SelectedTable.ClassName);
                // The foreign key is the one on the relation whose navigation property's type is the
                // parent table. If no relation matches, a null replacement removes the placeholder.
                plantilla = plantilla.Replace("{{IdFK}}", table.Relations?.FirstOrDefault(o => table.Fields.Any(f => f.Name == o.Navigation && f.Type == SelectedTable.ClassName))?.ForeignKey);
                // Uses the name of the parent's first primary key field; with none, null removes
                // the placeholder.
                plantilla = plantilla.Replace("{{IdPadre}}", SelectedTable.Fields.FirstOrDefault(o => o.IsPrimaryKey)?.Name);
                plantilla = plantilla.Replace("{{ClassNameEdit}}", "MantSub" + table.ClassName.Replace("_", "") + "Edit");

                // Every navigation property of the child is included, chained in field order.
                // Fields Customer and Product give .Include(i=> i.Customer).Include(i=>
                // i.Product), and no fields give an empty string.
                var Listanavegacion = table.Fields.Where(o => o.TipoVariable == eTipoVariable.Navegación).ToList();
                StringBuilder IncludeLambda = new StringBuilder();
                foreach (var item in Listanavegacion)
                {
                    string include = ".Include(i=> i." + item.Name + ")";
                    IncludeLambda.Append(include);

                }

                plantilla = plantilla.Replace("{{Include}}", IncludeLambda.ToString());

                WriteArchivo("MantSub" + table.ClassName.Replace("_", "") + ".razor.cs", plantilla);
            }
        }

        /// <summary>
        /// Appends one column line to sb. It uses Grid_Columna for a plain property, or
        /// Grid_ColumnaNavegacion when FieldsNavigationSelected is anything other than None, null
        /// included.
        /// </summary>
        private void AgregarColumna(StringBuilder sb, Field item, Table table)
        {
            //Plantilla Columna
            string? plantilla = Plantillas.Grid_Columna;
            string defValue = "None";
            if (item.FieldsNavigationSelected != defValue) //Por ID
            {
                plantilla = Plantillas.Grid_ColumnaNavegacion;
            }

            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Tabla}}", table.ClassName);
                plantilla = plantilla.Replace("{{Header}}", item.Header);

                if (item.FieldsNavigationSelected != defValue) //Por ID
                {
                    // Finds the relation whose foreign key is this field, then the type of that
                    // navigation property. For example, take table Orders, field CustomerId
                    // showing Name, and relation navigation Customer of type Customer. Then
                    // ParentProperty becomes Orders.Customer and Propiedad becomes Customer.Name.
                    // Without a relation, both lookups give empty strings.
                    string Navigation = table.Relations?.FirstOrDefault(o => o.ForeignKey == item.Name)?.Navigation ?? "";
                    string type = table.Fields.FirstOrDefault(o => o.Name == Navigation)?.Type ?? "";
                    plantilla = plantilla.Replace("{{ParentProperty}}", table.ClassName + "." + Navigation);
                    plantilla = plantilla.Replace("{{Propiedad}}", type + "." + item.FieldsNavigationSelected); /*El campo que vamos a mostrar*/
                }
                else
                {
                    plantilla = plantilla.Replace("{{Propiedad}}", item.Name);
                }

                // No format is applied, so the placeholder is always removed.
                plantilla = plantilla.Replace("{{FormatString}}", "");

            }
            //line break
            sb.AppendLine(plantilla);
        }

        /// <summary>
        /// Code-behind for the main grid. Unlike the sub grid version, includes come from foreign
        /// key fields that have a display field set, mapped through Relations to their navigation
        /// name.
        /// </summary>
        private void CrearGridCSharp(bool HayEdicion)
        {
            string? plantilla = Plantillas.Grid_Csharp;
            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{ReadOnly}}", (!HayEdicion).ToString().ToLower());
                plantilla = plantilla.Replace("{{ClassName}}", "Mant" + SelectedTable.ClassName.Replace("_", ""));
                plantilla = plantilla.Replace("{{Context}}", Contexto.ClassName);
                plantilla = plantilla.Replace("{{Tabla}}", SelectedTable.ClassName);
                plantilla = plantilla.Replace("{{ClassNameEdit}}", "Mant" + SelectedTable.ClassName.Replace("_", "") + "Edit");
                var Listanavegacion = SelectedTable.Fields.Where(o => o.IsForeignKey && o.FieldsNavigationSelected != "None").ToList();
                StringBuilder IncludeLambda = new StringBuilder();
                foreach (var item in Listanavegacion)
                {
                    string Navigation = SelectedTable.Relations?.FirstOrDefault(o => o.ForeignKey == item.Name)?.Navigation ?? "";
                    string include = ".Include(i=> i." + Navigation + ")";
                    IncludeLambda.Append(include);

                }

                plantilla = plantilla.Replace("{{Include}}", IncludeLambda.ToString());
                WriteArchivo("Mant" + SelectedTable.ClassName.Replace("_", "") + ".razor.cs", plantilla);
            }
        }

        /// <summary>
        /// Edit form for the selected table, with one form field per editable property in field
        /// order. The trimming below expects at least one field. CrearArchivos only calls this when
        /// some table with this class name has an editable property.
        /// </summary>
        private void CrearEditRazor()
        {
            string? plantilla = Plantillas.EditRazor;
            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{Tabla}}", SelectedTable.ClassName);


                StringBuilder sb = new StringBuilder();
                foreach (var item in SelectedTable.Fields.Where(o => o.Scope == eScope.Grid_And_Edit || o.Scope == eScope.Only_Edit).ToList())
                {
                    if (item.TipoVariable == eTipoVariable.Propiedad)
                    {
                        AgregarFormField(sb, SelectedTable, item);
                    }
                }

                //line break and remove dont break space
                sb.Remove(sb.Length - Environment.NewLine.Length, Environment.NewLine.Length);

                plantilla = plantilla.Replace("{{Fields}}", sb.ToString());
                // The file name matches the {{ClassNameEdit}} value given to the grid code-behind
                // in CrearGridCSharp.
                WriteArchivo("Mant" + SelectedTable.ClassName.Replace("_", "") + "Edit.razor", plantilla);

            }

        }

        /// <summary>
        /// Code-behind for the main edit page: {{ClassName}} becomes Mant{name}, while the file is
        /// named Mant{name}Edit.razor.cs.
        /// </summary>
        private void CrearEditCSharp()
        {
            string? plantilla = Plantillas.EditCSharp;
            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{ClassName}}", "Mant" + SelectedTable.ClassName.Replace("_", ""));
                plantilla = plantilla.Replace("{{Tabla}}", SelectedTable.ClassName);
                plantilla = plantilla.Replace("{{Context}}", Contexto.ClassName);
                WriteArchivo("Mant" + SelectedTable.ClassName.Replace("_", "") + "Edit.razor.cs", plantilla);
            }

        }

        /// <summary>
        /// Appends one form field to sb. A foreign key gets a drop-down listing the navigation
        /// property's type, which shows FieldsNavigationSelected and stores the key itself. Other
        /// properties get the plain field template.
        /// </summary>
        private void AgregarFormField(StringBuilder sb, Table table, Field item)
        {
            string? clase = table.ClassName;

            //Crear Campo
            string? plantilla = Plantillas.EditFormField;
            if (item.IsForeignKey)
            {
                plantilla = Plantillas.EditFormFieldDropDown;
                string? FieldNavigation = table.Relations?.FirstOrDefault(o => o.ForeignKey == item.Name)?.Navigation;
                // The drop-down placeholders are filled first; the shared placeholders below then
                // apply to either template.
                plantilla = plantilla.Replace("{{ClassNavigation}}", table.Fields?.FirstOrDefault(o => o.Name == FieldNavigation)?.Type); /*El campo que vamos a mostrar*/
                plantilla = plantilla.Replace("{{TextProperty}}", item.FieldsNavigationSelected); //El campo que vamos a mostrar
                plantilla = plantilla.Replace("{{ValueProperty}}", item.Name); //El campo que vamos a Guardar
            }

            if (plantilla != null)
            {
                plantilla = plantilla.Replace("{{Namespace}}", Contexto.Namespace);
                plantilla = plantilla.Replace("{{CarpetaModelo}}", Contexto.ModelFolder);
                plantilla = plantilla.Replace("{{Tabla}}", clase);
                plantilla = plantilla.Replace("{{Header}}", item.Header);
                plantilla = plantilla.Replace("{{Propiedad}}", item.Name);

                // A positive MaxLength becomes an attribute, so 50 gives Max="50"; zero or less
                // removes the placeholder.
                if (item.MaxLength > 0)
                {
                    plantilla = plantilla.Replace("{{MaxLength}}", $"Max=\"{item.MaxLength}\"");
                }
                else
                {
                    plantilla = plantilla.Replace("{{MaxLength}}", "");
                }

            }
            //line break
            sb.AppendLine(plantilla);
        }

        /// <summary>
        /// Writes one generated file into Pages/Mantenimientos beside the project file.
        /// </summary>
        private void WriteArchivo(string FileName, string Codigo)
        {
            // ProjectPath is treated as a file path, so its directory is the project folder. If
            // that directory is null or empty, nothing is written and no error is raised.
            string? FolderProject = Path.GetDirectoryName(Contexto.ProjectPath) ?? "";

            if (!string.IsNullOrEmpty(FolderProject))
            {
                string FolderPages = Path.Combine(FolderProject, "Pages", "Mantenimientos");

                // Creates Pages and Mantenimientos as needed before the first file is written.
                if (!Directory.Exists(FolderPages))
                {
                    Directory.CreateDirectory(FolderPages);
                }

                // FileMode.Create overwrites any earlier file with the same name, so each run
                // regenerates the pages. The using block flushes and closes the file.
                using (StreamWriter Archivo = new StreamWriter(new FileStream(Path.Combine(FolderPages, FileName), FileMode.Create, FileAccess.Write, FileShare.None)))
                {
                    Archivo.Write(Codigo);
                }
            }
        }

    }
}
