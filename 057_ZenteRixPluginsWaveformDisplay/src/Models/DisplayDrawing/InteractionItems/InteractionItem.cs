/*
 * Describes one region of the drawn display that can respond to the mouse: its rectangle, whether
 * it accepts clicks and hover, its kind and an untyped payload. All five values are set together,
 * in the constructor or through Update, which lets InteractionItemPool reuse an existing instance
 * instead of allocating a new one.
 */
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems
{
    internal sealed class InteractionItem
    {
        public InteractionItem(GraphicsRectangle itemRectange, bool isClickable, bool isHoverable, InteractionItemType.ItemType itemType, object itemData)
        {
            ItemRectangle = itemRectange;
            IsClickable = isClickable;
            IsHoverable = isHoverable;
            ItemType = itemType;
            ItemData = itemData;
        }

        public bool IsClickable { get; private set; }
        public bool IsHoverable { get; private set; }
        public object ItemData { get; private set; }
        public GraphicsRectangle ItemRectangle { get; private set; }

        public InteractionItemType.ItemType ItemType { get; private set; }

        internal void Update(GraphicsRectangle itemRectange, bool isClickable, bool isHoverable, InteractionItemType.ItemType itemType, object itemData)
        {
            ItemRectangle = itemRectange;
            IsClickable = isClickable;
            IsHoverable = isHoverable;
            ItemType = itemType;
            ItemData = itemData;
        }
    }
}
