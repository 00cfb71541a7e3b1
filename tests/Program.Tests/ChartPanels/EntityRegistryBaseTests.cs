/*
 * Checks EntityRegistryBase's notifications through a small subclass. Its Add, Drop and Touch call
 * the protected Register, Unregister and NotifyUpdated, each with true as the second argument. It
 * uses a do-nothing account proxy and an InitializeAsync that completes at once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using BRARIVIA.Core.Server;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The registry behind the indicator and strategy catalogs (033's EntityRegistryBase): items are
    // keyed by their type, and subscribers hear when an item comes, is replaced or updated, or goes.
    public class EntityRegistryBaseTests
    {
        /// <summary>
        /// Only Type matters to the registry here, as the item's key; the other members return null
        /// or false.
        /// </summary>
        private sealed class Item : IDescribedItem
        {
            public Item(Type type) => Type = type;
            public string Name => null;
            public string Description => null;
            public Type Type { get; }
            public bool IsCustom => false;
            public string GetSourceLabel() => null;
        }

        private sealed class Registry : EntityRegistryBase<Item>
        {
            /// <summary>
            /// The account provider is a proxy that answers every call with null.
            /// </summary>
            public Registry() : base(DispatchProxy.Create<IAccountInfoProvider, EntityDispatcherTests.Nothing>()) { }
            public void Add(Item item) => Register(item, true);
            public void Drop(Item item) => Unregister(item, true);
            public void Touch(Item item) => NotifyUpdated(item, true);
            protected override Task InitializeAsync() => Task.CompletedTask;
        }

        [Fact]
        public void Subscribers_hear_an_item_come_be_replaced_or_updated_and_go()
        {
            var heard = new List<(string, Item)>();
            var registry = new Registry();
            registry.AddItemAdded(i => heard.Add(("added", i)));
            registry.AddItemChanged(i => heard.Add(("changed", i)));
            registry.AddItemRemoved(i => heard.Add(("removed", i)));
            var first = new Item(typeof(string));
            // Both items share typeof(string) as their key, so adding the second one replaces the
            // first.
            var second = new Item(typeof(string));

            registry.Add(first);
            registry.Add(second);
            registry.Touch(second);
            registry.Drop(second);

            // The replacing Add is heard as changed rather than added, Touch as changed again, and
            // the removal names the second item, the one that was in place.
            Assert.Equal(new[] { ("added", first), ("changed", second), ("changed", second), ("removed", second) }, heard);
        }
    }
}
