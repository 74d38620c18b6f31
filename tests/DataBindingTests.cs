/*
 * Checks the data-binding layer on its own. A Binding names a source that is registered later,
 * follows each step of its path, and writes back when asked; an ObservableDictionary reports its
 * changes as events. Model raises its changes through SetProperty, which lets a binding see both
 * Name and Child replaced.
 */
using System.Collections.Generic;
using Dravetix.DataBinding;
using Xunit;

namespace Tests
{
    public class DataBindingTests
    {
        class Model : BindableObject
        {
            private string name;
            private Model child;

            public string Name { get { return name; } set { SetProperty(ref name, value); } }
            public Model Child { get { return child; } set { SetProperty(ref child, value); } }
        }

        class View
        {
            public string Text { get; set; }
        }

        [Fact]
        public void BindingFollowsItsPathBothWaysAndWaitsForItsSource()
        {
            var view = new View();
            var binding = new Binding("BindingTestSource.Child.Name", view, "Text");
            binding.Bind();
            // The source name is not registered yet, so Bind leaves the binding waiting instead of
            // failing.
            Assert.False(binding.IsBound);

            var root = new Model { Child = new Model { Name = "a" } };
            // Registering the source completes the path and pushes Child.Name into the view at
            // once.
            BindingManager.Instance.AddSource(root, "BindingTestSource");
            Assert.Equal("a", view.Text);
            root.Child.Name = "b";
            Assert.Equal("b", view.Text);
            // Replacing the middle object of the path moves the binding onto the new child.
            root.Child = new Model { Name = "c" };
            Assert.Equal("c", view.Text);

            view.Text = "d";
            // View raises no change events, so the view-to-source direction runs only when
            // UpdateSource is called.
            binding.UpdateSource();
            Assert.Equal("d", root.Child.Name);

            BindingManager.Instance.RemoveSource(root);
            Assert.False(binding.IsBound);
            binding.Unbind();
        }

        [Fact]
        public void ObservableDictionaryReportsAddReplaceRemoveAndReset()
        {
            var dictionary = new ObservableDictionary<string, int>();
            var events = new List<string>();
            // Logs each event as its action and item count; Reset carries no items, so its count
            // is empty.
            dictionary.CollectionChanged += (sender, args) => events.Add(args.Action + ":" + (args.NewItems ?? args.OldItems)?.Count);

            dictionary.Add("a", 1);
            dictionary["a"] = 2;
            dictionary["b"] = 3;
            dictionary.Remove("a");
            // Removing a missing key raises nothing, which is why only one Remove appears.
            dictionary.Remove("missing");
            dictionary.Clear();

            Assert.Equal(new[] { "Add:1", "Replace:1", "Add:1", "Remove:1", "Reset:" }, events);
        }
    }
}
