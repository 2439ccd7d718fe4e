/*
 * EF Core context whose DbSets list the tables and whose OnModelCreating holds the fluent calls
 * the analyzer parses: HasKey, HasMaxLength, HasComment and HasOne/WithMany, with or without
 * HasForeignKey. Proveedor has no Entity block, and Pago's relation has no HasForeignKey, so the
 * tests can check that attributes fill those gaps.
 */
using Microsoft.EntityFrameworkCore;

namespace Tienda.Models;

public partial class TiendaContext : DbContext
{
    public virtual DbSet<Estado> Estado { get; set; }

    public virtual DbSet<LineaPedido> LineaPedido { get; set; }

    public virtual DbSet<Pago> Pago { get; set; }

    public virtual DbSet<Pedido> Pedido { get; set; }

    public virtual DbSet<Producto> Producto { get; set; }

    public virtual DbSet<Proveedor> Proveedor { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Estado>(entity =>
        {
            entity.HasKey(e => e.IdEstado);
        });

        modelBuilder.Entity<LineaPedido>(entity =>
        {
            entity.HasKey(e => e.IdLineaPedido);

            entity.Property(e => e.Observaciones).HasMaxLength(200);

            entity.HasOne(d => d.IdProductoNavigation).WithMany(p => p.LineaPedido)
                .HasForeignKey(d => d.IdProducto);

            entity.HasOne(d => d.IdPedidoNavigation).WithMany(p => p.LineaPedido)
                .HasForeignKey(d => d.IdPedido);
        });

        modelBuilder.Entity<Pago>(entity =>
        {
            // There is no HasForeignKey here; the key comes from [ForeignKey] on Pago.IdPedido.
            entity.HasOne(d => d.IdPedidoNavigation).WithMany(p => p.Pago);
        });

        modelBuilder.Entity<Pedido>(entity =>
        {
            entity.HasKey(e => e.IdPedido);

            // HasComment supplies the header that the tests expect for Cliente, in place of a
            // humanized name.
            entity.Property(e => e.Cliente).HasMaxLength(80).HasComment("Nombre del cliente");

            entity.HasOne(d => d.IdEstadoNavigation).WithMany(p => p.Pedido)
                .HasForeignKey(d => d.IdEstado);
        });

        modelBuilder.Entity<Producto>(entity =>
        {
            entity.HasKey(e => e.IdProducto);

            entity.Property(e => e.Descripcion).HasMaxLength(60);
        });
    }
}
