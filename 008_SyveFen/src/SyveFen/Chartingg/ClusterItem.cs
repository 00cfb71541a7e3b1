/*
 * Pairs a price level with the screen rectangle it occupies; Price and Rect are fixed at
 * construction, while DrawAction is a public delegate, null until a caller assigns it.
 */
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using BRARIVIA.Localization;

// ReSharper disable once CheckNamespace
namespace SyveFen.Chartingg
{
    public class ClusterItem
    {
        private int _price;

        private Rectangle _rect;

        public ClusterItem(int price, Rectangle rectangle)
        {
            Price = price;
            Rect = rectangle;
        }

        public int Price { get => _price;
            private set => _price = value;
        }

        public Rectangle Rect { get => _rect;
            private set => _rect = value;
        }

        public System.Action DrawAction = null;
    }
}
