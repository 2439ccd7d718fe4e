/*
 * Order entity with a required Estado reference and two child collections, LineaPedido and Pago,
 * which the wizard offers as its child tables.
 */
namespace Tienda.Models;

public partial class Pedido
{
    public int IdPedido { get; set; }

    public DateTime Fecha { get; set; }

    public string Cliente { get; set; } = null!;

    public int IdEstado { get; set; }

    public virtual Estado IdEstadoNavigation { get; set; } = null!;

    public virtual ICollection<LineaPedido> LineaPedido { get; set; } = new List<LineaPedido>();

    public virtual ICollection<Pago> Pago { get; set; } = new List<Pago>();
}
