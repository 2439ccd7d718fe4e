/*
 * Order line entity with a required Pedido and an optional Producto.
 */
namespace Tienda.Models;

public partial class LineaPedido
{
    public int IdLineaPedido { get; set; }

    public int IdPedido { get; set; }

    /// <summary>
    /// This is nullable, so the Producto navigation below may be null.
    /// </summary>
    public int? IdProducto { get; set; }

    public int Cantidad { get; set; }

    public string? Observaciones { get; set; }

    public virtual Pedido IdPedidoNavigation { get; set; } = null!;

    public virtual Producto? IdProductoNavigation { get; set; }
}
