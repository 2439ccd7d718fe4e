/*
 * Models one table of a Contexto for a UI: its fields, the child-list fields the user can check,
 * and the sub-table copies kept for those checks, all serializable by DataContract. Checking a
 * child-list field clones the parent context's table with the same class name and adds it to
 * SubTables once per class name; unchecking removes it. Selecting a child-list field points
 * SubTableSelected at the matching entry in SubTables, and change notifications let bound views
 * refresh.
 */
using MiroTro.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace MiroTro
{
    [DataContract]
	public class Table : INotifyPropertyChanged, IDisposable
	{
		public event EventHandler<EventArgs>? TableSelected;

		#region Properties

		[DataMember] public string DBSetName { get; set; } = string.Empty;
		[DataMember] public string ClassName { get; set; } = string.Empty;
		[DataMember] public string TablePath { get; set; } = string.Empty;
		[DataMember] public ObservableCollection<Field> Fields { get; set; } = [];
		[DataMember] public List<Table> SubTables { get; set; } = [];

		public Table(Contexto parent)
		{
			Parent = parent;
		}

		[DataMember] public Contexto Parent { get; set; }
		[DataMember] public string Display => DBSetName;
		[DataMember] public eLayout Layout { get; internal set; }
		/// <summary>
		/// Rebuilt from Fields on every read, so the list holds only Propiedad fields at that
		/// moment.
		/// </summary>
		[DataMember] public List<Field> FieldsToDispay => Fields.Where(o => o.TipoVariable == eTipoVariable.Propiedad).ToList();

		[DataMember]
		public List<Field> ChildList
		{
			get => Fields.Where(o => o.TipoVariable == eTipoVariable.Lista).ToList();
		}

		[DataMember]
		public List<Field> ChildListChecked
		{
			get => Fields.Where(o => o.TipoVariable == eTipoVariable.Lista && o.IsChecked == true).ToList();
		}

		private Field? childListSelected;
		[DataMember]
		public Field? ChildListSelected
		{
			get => childListSelected;
			set
			{
				childListSelected = value;
				// Finds the sub-table whose ClassName equals the field's Name; with no match it
				// becomes null.
				SubTableSelected = SubTables.FirstOrDefault(o => o.ClassName == value?.Name);
				OnPropertyChanged(nameof(SubTableSelected));
				OnPropertyChanged(nameof(ChildListSelected));
				OnPropertyChanged(nameof(IsChildListSelected));
			}
		}
		/// <summary>
		/// Keeps SubTables in step with a child-list checkbox, matching Field.Name against
		/// ClassName.
		/// </summary>
		public void UpdateChildListSelection(bool IsCheked, Field field)
		{
			if (IsCheked)
			{
				var SubTableSelectedOriginal = Parent.Tables.FirstOrDefault(o => o.ClassName == field.Name);
				if (SubTableSelectedOriginal != null)
				{
					// SubTableSelected gets the new clone even when SubTables already has that
					// class; the clone is then not added, so SubTableSelected is not that stored
					// entry.
					SubTableSelected = CloneSubTable(SubTableSelectedOriginal);
					if (!SubTables.Any(o => o.ClassName == SubTableSelectedOriginal.ClassName))
					{
						SubTables.Add(SubTableSelected);
					}
				}
			}
			else
			{
				var t = SubTables.FirstOrDefault(o => o.ClassName == field.Name);
				if (t != null)
					SubTables.Remove(t);
			}
			// Raised after both checking and unchecking, even when nothing was added or removed.
			TableSelected?.Invoke(this, new EventArgs());
			OnPropertyChanged(nameof(ChildListChecked));
		}

		[DataMember] public bool IsChildListSelected => ChildListSelected != null;
		[DataMember] public bool HasSubTables => ChildList.Any();

		/// <summary>
		/// Besides returning the copy, this also assigns it to SubTableSelected. Each copied Field
		/// gets the new table as its owner, while the Relations list reference is shared with the
		/// original. SubTables, PrimaryKeys, HasMaxLength and DescriptionProperties are not copied.
		/// </summary>
		private Table CloneSubTable(Table SubTableSelectedOriginal)
		{
			SubTableSelected = new Table(Parent)
			{
				DBSetName = SubTableSelectedOriginal.DBSetName,
				ClassName = SubTableSelectedOriginal.ClassName,
				TablePath = SubTableSelectedOriginal.TablePath,
				Layout = SubTableSelectedOriginal.Layout,
				Relations = SubTableSelectedOriginal.Relations,
			};

			SubTableSelected.Fields = [.. SubTableSelectedOriginal.Fields.Select(o => new Field(SubTableSelected)
			{
				Name = o.Name,
				Type = o.Type,
				Header = o.Header,
				Template = o.Template,
				ParentProperty = o.ParentProperty,
				TipoVariable = o.TipoVariable,
				Format = o.Format,
				ParentTipoVariable = o.ParentTipoVariable,
				IsPrimaryKey = o.IsPrimaryKey,
				IsForeignKey = o.IsForeignKey,
				FieldsNavigation = o.FieldsNavigation,
				FieldsNavigationSelected = o.FieldsNavigationSelected,
				InverseNavigation = o.InverseNavigation,
				IsChecked = o.IsChecked,
				MaxLength = o.MaxLength,
				Scope = o.Scope
			})];

			return SubTableSelected;
		}

		[DataMember] public Table? SubTableSelected { get; set; }
		[DataMember] public List<RelationsConfiguration> Relations { get; set; }
		[DataMember] public List<string> PrimaryKeys { get; internal set; }
		[DataMember] public Dictionary<string, int> HasMaxLength { get; internal set; }
		[DataMember] public Dictionary<string, string> DescriptionProperties { get; internal set; }

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region IDisposable


		/// <summary>
		/// Disposes only the selected sub-table, recursively down its own selection chain; other
		/// entries in SubTables are not disposed.
		/// </summary>
		public void Dispose()
		{
			if (SubTableSelected != null)
				SubTableSelected.Dispose();
		}

		#endregion
	}
}
