/*
 * A hotkey is described as an ordered set of keyboard keys plus an optional mouse button or
 * double-click. It is parsed from and printed to a '+'-separated text form built from the short
 * tokens declared at the top. Equality compares keys through KeyboardHelper.EqualKeys and treats
 * null keys as empty, and the hash combines keys with XOR so their order does not affect it. The
 * file also holds an observable collection that binds the DataContext of each FrameworkElement
 * item to an owner element, rebinding when items are inserted or the owner changes, and clearing
 * the binding when an item is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BRARIVIA.Docking.Helpers;

namespace BRARIVIA.Docking.Behaviors.Keys {
    public struct HotKeyData: IEquatable<HotKeyData> {
        /// <summary>
        /// These tokens are shared by the private TryParse and ToString, so each mouse value prints
        /// as the same text it is parsed from.
        /// </summary>
        public const string 
            LeftButtonKey = "LClk", 
            DoubleClickLeftButtonKey = "LDbClk",
            RightButtonKey = "RClk",
            DoubleClickRightButtonKey = "RDbClk",
            MiddleButtonKey = "MClk",
            DoubleClickMiddleButtonKey = "MDbClk",
            X1ButtonKey = "X1Clk",
            DoubleClickX1ButtonKey = "X1DbClk",
            X2ButtonKey = "X2Clk",
            DoubleClickX2ButtonKey = "X2DbClk";

        /// <summary>
        /// This runs for new() and object initializers, but default(HotKeyData) and array elements
        /// skip it and leave Keys null. That is why Equals, ToString and GetHashCode all allow for
        /// null keys.
        /// </summary>
        public HotKeyData() {
            Keys = Array.Empty<Key>();
            MouseButton = null;
        }

        Key[] keys;
        HotKeyMouseButtons? mouseButton;



        public Key[] Keys { get => keys; set => keys = value; }
        public HotKeyMouseButtons? MouseButton { get => mouseButton; set => mouseButton = value; }

        /// <summary>
        /// The struct stores the given array reference itself, and MouseButton stays null.
        /// </summary>
        public static implicit operator HotKeyData(Key[] keys) => new HotKeyData { Keys = keys };
        public static implicit operator Key[](HotKeyData data) => data.Keys;

        /// <summary>
        /// Keys starts as the empty array set by the parameterless constructor.
        /// </summary>
        public static implicit operator HotKeyData(HotKeyMouseButtons buttons) => new () { MouseButton = buttons };

        public static bool operator ==(HotKeyData left, HotKeyData right) => left.Equals(right);
        public static bool operator !=(HotKeyData left, HotKeyData right) => !(left == right);

        /// <summary>
        /// Returns false only for null or whitespace input. Any other input returns true, even when
        /// no token is recognised, in which case the value has no keys and no mouse button.
        /// </summary>
        public static bool TryParse(string input, out HotKeyData value) {
            if (string.IsNullOrWhiteSpace(input)) {
                value = new();
                
                return false;
            }

            // Splitting on '+' with empty entries removed means "A++B" yields the same tokens as
            // "A+B".
            var keyStrings = input.Split(new[] { '+' }, System.StringSplitOptions.RemoveEmptyEntries);
            var keys = new LinkedList<Key>();
            Key key;
            HotKeyMouseButtons? mouseButton = null;

            foreach (var keyString in keyStrings) {
                // Each token is tried as a key first and as a mouse token only if it maps to
                // Key.None. Unrecognised tokens are dropped silently, and a later mouse token
                // overwrites an earlier one.
                key = keyString.StringToKey();
                if (key != Key.None) 
                    keys.AddLast(key);
                else if (TryParse(keyString, out HotKeyMouseButtons buttons))
                    mouseButton = buttons;
            }


            value = new () { 
                Keys = keys.ToArray(),
                MouseButton = mouseButton
            };
            return true;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "lclk" is not recognised and gives None with
        /// false.
        /// </summary>
        private static bool TryParse(string strNotationOfKey, out HotKeyMouseButtons value) {
            switch (strNotationOfKey) {
                case DoubleClickLeftButtonKey:
                    value = HotKeyMouseButtons.DoubleLeftButton;
                    return true;
                case LeftButtonKey:
                    value = HotKeyMouseButtons.LeftButton;
                    return true;
                case DoubleClickRightButtonKey:
                    value = HotKeyMouseButtons.DoubleRightButton;
                    return true;
                case RightButtonKey:
                    value = HotKeyMouseButtons.RightButton;
                    return true;
                case DoubleClickMiddleButtonKey:
                    value = HotKeyMouseButtons.DoubleMiddleButton;
                    return true;
                case MiddleButtonKey:
                    value = HotKeyMouseButtons.MiddleButton;
                    return true;
                case DoubleClickX1ButtonKey:
                    value = HotKeyMouseButtons.DoubleX1Button;
                    return true;
                case X1ButtonKey:
                    value = HotKeyMouseButtons.X1Button;
                    return true;
                case DoubleClickX2ButtonKey:
                    value = HotKeyMouseButtons.DoubleX2Button;
                    return true;
                case X2ButtonKey:
                    value = HotKeyMouseButtons.X2Button;
                    return true;
            }

            value = HotKeyMouseButtons.None;
            
            return false;
        }

        /// <summary>
        /// Null keys on either side count as empty, so default(HotKeyData) equals new HotKeyData().
        /// </summary>
        public bool Equals(HotKeyData other) => 
            KeyboardHelper.EqualKeys(Keys ?? Array.Empty<Key>(), other.Keys ?? Array.Empty<Key>())
            && MouseButton == other.MouseButton;

        /// <summary>
        /// The key display text comes first, then '+' and the mouse token. A value holding only
        /// DoubleLeftButton prints "LDbClk" with no leading '+'.
        /// </summary>
        public override string ToString() {
            var result = Keys?.ToDisplayText() ?? string.Empty;
            if (this.MouseButton is not null) {
                if (!string.IsNullOrWhiteSpace(result))
                    result += '+';
                result += MouseButton switch {
                    HotKeyMouseButtons.MiddleButton => MiddleButtonKey,
                    HotKeyMouseButtons.DoubleMiddleButton => DoubleClickMiddleButtonKey,
                    HotKeyMouseButtons.LeftButton => LeftButtonKey,
                    HotKeyMouseButtons.DoubleLeftButton => DoubleClickLeftButtonKey,
                    HotKeyMouseButtons.RightButton => RightButtonKey,
                    HotKeyMouseButtons.DoubleRightButton => DoubleClickRightButtonKey,
                    HotKeyMouseButtons.X1Button => X1ButtonKey,
                    HotKeyMouseButtons.DoubleX1Button => DoubleClickX1ButtonKey,
                    HotKeyMouseButtons.X2Button => X2ButtonKey,
                    HotKeyMouseButtons.DoubleX2Button => DoubleClickX2ButtonKey,
                    _ => string.Empty
                };
            }
            return result;
        }


        public override bool Equals(object obj) => obj is HotKeyData data && Equals(data);

        /// <summary>
        /// XOR makes the result independent of key order, and duplicate keys cancel out: {A, A}
        /// hashes like no keys at all. A null MouseButton contributes 0. Multiplication binds
        /// tighter than ^, and unchecked lets the product wrap instead of throwing.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var result = Keys?.OrderBy(x => x).Aggregate(0, (current, item) => current ^ item.GetHashCode()) ?? 0;
                return result * 397 ^ MouseButton.GetHashCode();
            }
        }
    }
    /// <summary>
    /// Items that are FrameworkElements get their DataContext bound to Owner. All other items are
    /// stored but never bound.
    /// </summary>
    public class KeyExecuteCollection : System.Collections.ObjectModel.ObservableCollection<IKeyExecute> {
        System.Windows.FrameworkElement owner;
        public System.Windows.FrameworkElement Owner {
            get => owner;
            // Assigning the same owner does nothing. Otherwise every item is unbound from the old
            // owner before being bound to the new one.
            set {
                if (owner == value)
                    return;
                if (owner is not null)
                    foreach (var keyAction in Items)
                        DetachKeyExecute(keyAction);
                owner = value;
                if (owner is not null)
                    foreach (var keyAction in Items)
                        AttachKeyExecute(keyAction, value);
            }
        }
        /// <summary>
        /// A new item is bound at once to whatever Owner is set at that moment.
        /// </summary>
        protected override void InsertItem(int index, IKeyExecute item) {
            base.InsertItem(index, item);
            AttachKeyExecute(item, Owner);
        }
        protected override void RemoveItem(int index) {
            // The range check keeps an out-of-range index from reaching the indexer here, leaving
            // base.RemoveItem to reject it.
            if (index > -1 && index < Count)
                DetachKeyExecute(this[index]);
            base.RemoveItem(index);
        }

        /// <summary>
        /// ClearValue removes the binding, so DataContext falls back to what the element would
        /// otherwise inherit.
        /// </summary>
        void DetachKeyExecute(object keyAction) {
            if (keyAction is FrameworkElement keyExecute)
                keyExecute.ClearValue(FrameworkElement.DataContextProperty);
        }
        void AttachKeyExecute(object keyAction, FrameworkElement bindToObject) {
            // Each call creates a new Binding whose Source is the owner element itself, not that
            // element's DataContext.
            if (keyAction is FrameworkElement keyExecute)
                keyExecute.SetBinding(FrameworkElement.DataContextProperty, new System.Windows.Data.Binding() { Source = bindToObject });
        }

    }

}
