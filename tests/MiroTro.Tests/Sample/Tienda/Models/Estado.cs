/*
 * Entity with a key and the collection of Pedido rows that point to it.
 */
namespace Tienda.Models;

public partial class Estado
{
    public int IdEstado { get; set; }

    public virtual ICollection<Pedido> Pedido { get; set; } = new List<Pedido>();
}
