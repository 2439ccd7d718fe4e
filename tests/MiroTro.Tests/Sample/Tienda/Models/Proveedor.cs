/*
 * Entity with no fluent configuration, so its key and length come only from attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace Tienda.Models;

public partial class Proveedor
{
    [Key]
    public int IdProveedor { get; set; }

    [StringLength(80)]
    public string Nombre { get; set; } = null!;
}
