/*
 * Product entity whose non-key columns, Descripcion and Precio, are what a foreign key to it
 * offers.
 */
namespace Tienda.Models;

public partial class Producto
{
    public int IdProducto { get; set; }

    public string Descripcion { get; set; } = null!;

    public decimal Precio { get; set; }

    public virtual ICollection<LineaPedido> LineaPedido { get; set; } = new List<LineaPedido>();
}
