/*
 * Compresses a run of points by merging consecutive points that share an x into one node holding
 * the first y, the lowest and highest y and the last y. AddPoint either starts a new node when x
 * changes or widens the current one, and GetPoints expands each node back into at most four
 * points. Only adjacent points merge, so an x sequence of 5, 6, 5 gives three nodes.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SyveFen
{
    public class LineCache
    {
        private readonly List<Node> nodes = new List<Node>();
        /// <summary>
        /// Sentinel with x = int.MaxValue so a first point normally starts a real node; this
        /// sentinel is never added to the list.
        /// </summary>
        private Node currentNode = new Node(int.MaxValue, -1);

        public void AddPoint(int x, int y)
        {
            if (x != currentNode.X)
            {
                currentNode = new Node(x, y);
                this.nodes.Add(currentNode);
            }
            else
            {
                currentNode.AddY(y);
            }
        }

        /// <summary>
        /// Emits each node's first y, then min, max and end in that fixed order, skipping any value
        /// equal to the point just emitted. For example, y values 3, 1, 7, 4 at x = 5 give (5,3),
        /// (5,1), (5,7), (5,4), while 3, 7 give only (5,3), (5,7).
        /// </summary>
        public List<Point> GetPoints()
        {
            Node node = default;
            List<Point> result = new List<Point>();
            foreach (Node n in this.nodes)
            {
                node = n;
                result.Add(new Point(node.X, node.Y));

                // Min, max and end all equal the first y here, so one point is enough.
                if (node.IsSingleValue)
                {
                    continue;
                }

                int prevY = node.Y;
                if (prevY != node.Min)
                {
                    result.Add(new Point(node.X, node.Min));
                    prevY = node.Min;
                }
                if (prevY != node.Max)
                {
                    result.Add(new Point(node.X, node.Max));
                    prevY = node.Max;
                }
                if (prevY != node.End)
                {
                    result.Add(new Point(node.X, node.End));
                }
            }
            return result;
        }

        /// <summary>
        /// Holds one x column: y stays at the first value while min, max and end follow later
        /// values.
        /// </summary>
        private sealed class Node
        {
            private readonly int x;
            private int max;
            private int min;

            private int end;
            private readonly int y;
            private bool isSingleValue = true;

            public Node(int x, int y)
            {
                int endVal = y, maxVal = y;
                this.x = x;
                this.y = y;
                this.SetMax(maxVal);
                this.SetMin(endVal);
                this.SetEnd(endVal);
            }
            public int X
            {
                get
                {
                    return this.x;
                }
            }

            public int Max
            {
                get
                {
                    return this.max;
                }
            }

            void SetMax(int val)
            {
                this.max = val;
            }

            public int Min
            {
                get
                {
                    return this.min;
                }
            }

            void SetMin(int val)
            {
                this.min = val;
            }

            public int End
            {
                get
                {
                    return this.end;
                }
            }

            void SetEnd(int val)
            {
                this.end = val;
            }

            public int Y
            {
                get
                {
                    return this.y;
                }
            }

            public bool IsSingleValue
            {
                get
                {
                    return this.isSingleValue;
                }
            }

            void SetIsSingleValue(bool val)
            {
                this.isSingleValue = val;
            }
            /// <summary>
            /// A repeat of the last value changes nothing. While the node is single, min, max and
            /// end are equal, so any other y lies outside them and clears isSingleValue.
            /// </summary>
            public void AddY(int newY)
            {
                if (newY == End)
                {
                    return;
                }
                else if (newY > Max)
                {
                    SetMax(newY);
                    SetIsSingleValue(false);
                }
                else if (newY < Min)
                {
                    SetMin(newY);
                    SetIsSingleValue(false);
                }
                SetEnd(newY);
            }
        }
    }
}
