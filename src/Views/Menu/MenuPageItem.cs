/*
 * Holds one side-menu entry; MenuPage fills Id, Descricao and Icon with an access code.
 */
using System;

namespace JaldeRia.Views.Menu
{
    public class MenuPageItem
    {
        public string Id { get; set; }
        public string Descricao { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }
}
