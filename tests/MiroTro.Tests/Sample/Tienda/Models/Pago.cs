/*
 * Entity set up by attributes: [Key] marks its key, [StringLength] its length, and [ForeignKey]
 * ties IdPedido to the Pedido navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Tienda.Models;

public partial class Pago
{
    [Key]
    public int IdPago { get; set; }

    public int IdPedido { get; set; }

    /// <summary>
    /// The analyzer reads 40 as this field's MaxLength.
    /// </summary>
    [StringLength(40)]
    public string Referencia { get; set; } = null!;

    public decimal Importe { get; set; }

    [ForeignKey("IdPedido")]
    public virtual Pedido IdPedidoNavigation { get; set; } = null!;
}
