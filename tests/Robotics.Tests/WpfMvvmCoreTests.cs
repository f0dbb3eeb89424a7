/*
 * Tests the WpfMvvmCore paths that need no WPF types: the static ViewModelManager's undo and redo
 * history, view-model registration by key and interaction-mode memory, plus ObservableList
 * notifications and the number, unit and path helpers. Because ViewModelManager keeps static state
 * across tests, the constructor and Dispose both call Reset, so each test starts with undo
 * recording on, an empty history and Selection mode. Undo tests change properties through
 * SetProperty, which hands each change to ListenedProperty to be recorded. DoUndo and DoRedo then
 * write recorded values back by property name, or through SetMargin for IMarginable objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Common;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Mvvm;
using Xunit;

namespace Robotics.Tests
{
    /// <summary>
    /// 007 WpfMvvmCore: only paths that load no WPF type run here. ViewModelManager is static, so
    /// these tests share one class and run one after another. (The lock flush and the watch
    /// events take BaseEventArgs, whose fields are WPF types, so they cannot run here.)
    /// </summary>
    public class WpfMvvmCoreTests : IDisposable
    {
        /// <summary>
        /// A view model like 006's elements: properties through SetProperty, changes reported for
        /// undo.
        /// </summary>
        private class NoteViewModel : ViewModelBase
        {
            /// <summary>
            /// Backing fields passed by ref to SetProperty, which raises PropertyChanged and
            /// records a step only when the value really differs, as
            /// SettingAnEqualValueAnnouncesNothing shows.
            /// </summary>
            private string _name;
            private int _count;

            public string Name
            {
                get { return _name; }
                set { SetProperty(ref _name, value); }
            }

            public int Count
            {
                get { return _count; }
                set { SetProperty(ref _count, value); }
            }

            /// <summary>
            /// Pushes one undo state per recorded change; DoUndo writes Value back to the named
            /// property. Example: Name null, then "a", then "b" records two states, so two undos
            /// return Name to null.
            /// </summary>
            public override void ListenedProperty(object value, string propertyName)
            {
                ViewModelManager.AddUndoAction(new StateObject { Object = this, PropertyName = propertyName, Value = value });
            }
        }

        /// <summary>
        /// Implements IMarginable so that undo can restore margins through SetMargin;
        /// SetMarginCalls keeps the setProperties flag of each call for the test to check.
        /// </summary>
        private class MarginItem : IMarginable
        {
            public MarginBinding ElementMargin { get; set; }
            public double MarginLeftOverflow { get; set; }
            public double MarginTopOverflow { get; set; }
            public readonly List<bool> SetMarginCalls = new List<bool>();

            public void SetMargin(double left, double top, bool setProperties)
            {
                SetMarginCalls.Add(setProperties);
                // Assigns a new MarginBinding instead of changing the old one, so a MarginBinding
                // captured earlier in a StateObject keeps its values.
                ElementMargin = new MarginBinding { LeftPosition = left, TopPosition = top };
            }
        }

        public WpfMvvmCoreTests()
        {
            Reset();
        }

        public void Dispose()
        {
            Reset();
        }

        private static void Reset()
        {
            // Turned back on first because UndoAndRedoWithNothingRecordedChangeNothing switches
            // recording off, and a failure there would leave it off for the next test.
            ViewModelManager.HandleUndoRedo = true;
            ViewModelManager.ClearActions();
            ViewModelManager.InteractionMode = InteractionModes.Selection;
        }

        /// <summary>
        /// ViewModelBase holds its PropertyChanged handlers weakly, so the handlers are kept here.
        /// </summary>
        private readonly List<PropertyChangedEventHandler> _handlers = new List<PropertyChangedEventHandler>();

        /// <summary>
        /// Returns a list that fills with the PropertyName of each PropertyChanged raised by
        /// source, in order; storing the handler in _handlers keeps it alive for the whole test.
        /// </summary>
        private List<string> RecordNotices(INotifyPropertyChanged source)
        {
            var names = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => names.Add(e.PropertyName);
            _handlers.Add(handler);
            source.PropertyChanged += handler;
            return names;
        }

        [Fact]
        public void SettingAnEqualValueAnnouncesNothing()
        {
            // The initializer runs before the subscription, so its own change is not captured in
            // notices.
            var vm = new NoteViewModel { Name = "same" };
            var notices = RecordNotices(vm);

            vm.Name = "same";
            Assert.Empty(notices);

            vm.Name = "other";
            Assert.Equal(new[] { "Name" }, notices);
        }

        [Fact]
        public void UndoAndRedoOfAPropertyChange()
        {
            // Two recorded steps: null to "a", then "a" to "b".
            var vm = new NoteViewModel { Name = "a" };
            vm.Name = "b";

            ViewModelManager.DoUndo();
            Assert.Equal("a", vm.Name);

            ViewModelManager.DoRedo();
            Assert.Equal("b", vm.Name);

            // Undo and redo themselves were not recorded as new steps.
            ViewModelManager.DoUndo();
            Assert.Equal("a", vm.Name);
            // The second undo goes back past the initializer to the starting null.
            ViewModelManager.DoUndo();
            Assert.Null(vm.Name);
            // After undo and redo, recording is switched back on.
            Assert.True(ViewModelManager.HandleUndoRedo);
        }

        [Fact]
        public void UndoOfAGroupedMoveRestoresEveryMarginThroughSetMargin()
        {
            var first = new MarginItem { ElementMargin = new MarginBinding { LeftPosition = 1, TopPosition = 2 } };
            var second = new MarginItem { ElementMargin = new MarginBinding { LeftPosition = 10, TopPosition = 20 } };

            // A group is a single undo step that restores all its states together.
            var group = new StateGroupObject();
            // Value keeps the old MarginBinding objects (1,2 and 10,20); the later lines assign
            // new objects, so these stay unchanged.
            group.States.Add(new StateObject { Object = first, PropertyName = "CustomElementMargin", Value = first.ElementMargin });
            group.States.Add(new StateObject { Object = second, PropertyName = "Left", Value = second.ElementMargin });
            ViewModelManager.AddUndoAction(group);

            first.ElementMargin = new MarginBinding { LeftPosition = 5, TopPosition = 6 };
            second.ElementMargin = new MarginBinding { LeftPosition = 50, TopPosition = 60 };

            ViewModelManager.DoUndo();
            Assert.Equal(1, first.ElementMargin.LeftPosition);
            Assert.Equal(2, first.ElementMargin.TopPosition);
            Assert.Equal(10, second.ElementMargin.LeftPosition);
            Assert.Equal(20, second.ElementMargin.TopPosition);
            // Only the first item's "CustomElementMargin" state is asserted to go through
            // SetMargin, with setProperties true, and exactly once.
            Assert.Equal(new[] { true }, first.SetMarginCalls);

            // Redo brings back 5,6 and 50,60, so the undo must have saved the current margins
            // before it restored the old ones.
            ViewModelManager.DoRedo();
            Assert.Equal(5, first.ElementMargin.LeftPosition);
            Assert.Equal(60, second.ElementMargin.TopPosition);
        }

        [Fact]
        public void ANewChangeAfterUndoDropsTheRedoStep()
        {
            var vm = new NoteViewModel { Name = "a" };
            vm.Name = "b";
            ViewModelManager.DoUndo();

            // A new recorded change after an undo clears the pending redo of "b", so the DoRedo
            // that follows leaves Name at "a".
            vm.Count = 7;
            ViewModelManager.DoRedo();

            Assert.Equal("a", vm.Name);
        }

        [Fact]
        public void UndoAndRedoWithNothingRecordedChangeNothing()
        {
            var vm = new NoteViewModel();
            // With recording off this assignment leaves the history empty, so the undo and redo
            // below find nothing to apply.
            ViewModelManager.HandleUndoRedo = false;
            vm.Name = "kept";
            ViewModelManager.HandleUndoRedo = true;

            ViewModelManager.DoUndo();
            ViewModelManager.DoRedo();

            Assert.Equal("kept", vm.Name);
        }

        [Fact]
        public void AStateNamingAnUnknownPropertyIsSkipped()
        {
            var vm = new NoteViewModel { Name = "x" };
            // Drops the initializer's step so the only step to undo is the group below.
            ViewModelManager.ClearActions();
            var group = new StateGroupObject();
            // The unknown property is skipped without stopping the group, so the "Name" state
            // after it is still applied.
            group.States.Add(new StateObject { Object = vm, PropertyName = "NoSuchProperty", Value = 1 });
            group.States.Add(new StateObject { Object = vm, PropertyName = "Name", Value = "old" });
            ViewModelManager.AddUndoAction(group);

            ViewModelManager.DoUndo();

            Assert.Equal("old", vm.Name);
        }

        [Fact]
        public void AKeyRegistersTheViewModelAndANewKeyReleasesTheOldOne()
        {
            var vm = new NoteViewModel();
            // Setting Key registers the view model under that key; changing Key removes the old
            // entry.
            vm.Key = "mvvm-test-1";
            Assert.Same(vm, ViewModelManager.GetViewModel("mvvm-test-1"));
            Assert.Contains(vm, ViewModelManager.GetViewModelsOfType<NoteViewModel>());

            vm.Key = "mvvm-test-2";
            Assert.Null(ViewModelManager.GetViewModel("mvvm-test-1"));
            Assert.Same(vm, ViewModelManager.GetViewModel("mvvm-test-2"));

            var other = new NoteViewModel();
            // Adding under a key that is already used replaces the registered view model.
            ViewModelManager.AddViewModel("mvvm-test-2", other);
            Assert.Same(other, ViewModelManager.GetViewModel("mvvm-test-2"));

            ViewModelManager.RemoveViewModel("mvvm-test-2");
            // A null key is accepted by RemoveViewModel and GetViewModel without an exception.
            ViewModelManager.RemoveViewModel(null);
            Assert.Null(ViewModelManager.GetViewModel("mvvm-test-2"));
            Assert.Null(ViewModelManager.GetViewModel(null));
        }

        [Fact]
        public void RequestEventsKeepOneEntryPerEventAcrossSpellings()
        {
            var vm = new NoteViewModel();

            // 001 adds under the camelCase names and later removes under the Pascal ones.
            vm.RequestEvents.Add(Events.mouseEnterEvent);
            // The camelCase and Pascal spellings count as one event, so three adds leave two
            // entries; below, mouseButtonDownEvent removes MouseDown.
            vm.RequestEvents.Add(Events.MouseDown);
            vm.RequestEvents.Add(Events.MouseEnter);
            Assert.Equal(new[] { Events.MouseDown, Events.MouseEnter }, vm.RequestEvents.ToArray());

            vm.RequestEvents.Remove(Events.MouseEnter);
            vm.RequestEvents.Remove(Events.mouseButtonDownEvent);
            Assert.Empty(vm.RequestEvents);
        }

        [Fact]
        public void RestoreReturnsToTheModeBeforeTheLastChange()
        {
            // The repeated ZoomToAll does not overwrite the remembered previous mode, so the
            // restore returns to Pan, not ZoomToAll.
            ViewModelManager.InteractionMode = InteractionModes.Pan;
            ViewModelManager.InteractionMode = InteractionModes.ZoomToAll;
            ViewModelManager.InteractionMode = InteractionModes.ZoomToAll;

            ViewModelManager.RestorePreviousInteractionMode();

            Assert.Equal(InteractionModes.Pan, ViewModelManager.InteractionMode);
        }

        [Fact]
        public void ObservableListAnnouncesChangesAndCountUnlessSuppressed()
        {
            var list = new ObservableList<int>();
            var changes = new List<NotifyCollectionChangedEventArgs>();
            // ObservableList raises PropertyChanged for "Count" alongside each CollectionChanged.
            var notices = RecordNotices(list);
            list.CollectionChanged += (s, e) => changes.Add(e);

            list.Add(1);
            Assert.Single(changes);
            Assert.Equal(NotifyCollectionChangedAction.Add, changes[0].Action);
            Assert.Equal(new[] { "Count" }, notices);

            // While suppressed, the add and remove change the contents but raise no events.
            list.SuppressPropertyChange = true;
            list.Add(2);
            list.Remove(1);
            Assert.Single(changes);
            Assert.Equal(new[] { 2 }, list.ToArray());

            // Raises one event with the given action and clears suppression; for Add, NewItems
            // carries the current contents {2}.
            list.UpdateCollection(NotifyCollectionChangedAction.Add);
            Assert.False(list.SuppressPropertyChange);
            Assert.Equal(2, changes.Count);
            Assert.Equal(new object[] { 2 }, changes[1].NewItems.Cast<object>().ToArray());

            // Reading past the end gives the default value instead of throwing.
            Assert.Equal(0, list[5]);
        }

        [Fact]
        public void DoubleTextRoundsHalfAwayFromZeroWithAPointInAnyCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE uses a comma as its decimal sign, yet the text uses a point; 2.125 rounds
                // up to 2.13, where banker's rounding would give 2.12.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("2.13", 2.125.GetStringValue());
                Assert.Equal(string.Empty, double.NaN.GetStringValue());
                Assert.Equal(2.13, 2.125.Get2ComaValue());
                Assert.True(double.NaN.IsDefaultValue());
                // Both NaN and exact zero count as the default value.
                Assert.True(0d.IsDefaultValue());
                Assert.False(0.01.IsDefaultValue());
            }
            finally
            {
                // Restores the culture so later tests run under the original one.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MillimetresAndPixelsConvertAt96DotsPerInch()
        {
            // At 96 dots per inch, 96 px is one inch, 25.4 mm; both the double and the int
            // overload are checked to 10 decimal places.
            Assert.Equal(25.4, 96d.GetMillimeterValue(), 10);
            Assert.Equal(25.4, 96.GetMillimeterValue(), 10);
            Assert.Equal(96, 25.4.GetPixelValue(), 10);
            Assert.Equal(12.5, 12.5.GetPixelValue().GetMillimeterValue(), 10);
        }

        [Fact]
        public void LhdPositionAndSizeTextRoundTrip()
        {
            // The margin text is read back as whole numbers rounded to the nearest: 12.4 gives 12
            // and 7.6 gives 8.
            string text = Utilities.GetElementMarginString(new MarginBinding { LeftPosition = 12.4, TopPosition = 7.6 });

            int x, y;
            Assert.True(Utilities.ParsePosition(text, out x, out y));
            Assert.Equal(12, x);
            Assert.Equal(8, y);

            double w, h;
            // The semicolon separates width from height, and the comma in "10,5" is read as a
            // decimal sign, giving 10.5.
            Assert.True(Utilities.ParseSize("10,5;20", out w, out h));
            Assert.Equal(10.5, w);
            Assert.Equal(20, h);
        }

        [Theory]
        [InlineData("")]
        [InlineData("12")]
        [InlineData("a;b")]
        public void BadPositionTextIsRejected(string text)
        {
            // Empty text, a single number and non-numeric parts are each refused by both parsers.
            int x, y;
            Assert.False(Utilities.ParsePosition(text, out x, out y));
            double w, h;
            Assert.False(Utilities.ParseSize(text, out w, out h));
        }

        [Fact]
        public void ImagePathsUnderVisualComponentsBecomeRelative()
        {
            // A file under BaseDirectory\VisualComponents becomes ".\Leds\red.xaml", and a path
            // outside it is returned unchanged.
            string inside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VisualComponents", "Leds", "red.xaml");
            string outside = Path.Combine(Path.GetTempPath(), "red.xaml");

            Assert.Equal(".\\Leds\\red.xaml", Utilities.GetRelativePath(inside));
            Assert.Equal(outside, Utilities.GetRelativePath(outside));

            // The LHD editor's own form of the root: the base directory already ends in a separator.
            string callerRoot = string.Format("{0}\\VisualComponents", AppDomain.CurrentDomain.BaseDirectory);
            // The doubled separator produced by this root still yields the same relative path.
            Assert.Equal(".\\Leds\\red.xaml", Utilities.GetRelativePath(callerRoot + "\\Leds\\red.xaml"));
        }

        [Fact]
        public void ObservableListInsertsReportTheIndexAndEachItem()
        {
            var list = new ObservableList<int> { 1, 5 };
            var changes = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => changes.Add(e);

            // Insert reports index 1; InsertRange reports start index 2 with both items in a
            // single event.
            list.Insert(1, 2);
            list.InsertRange(2, new[] { 3, 4 });

            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list.ToArray());
            Assert.Equal(1, changes[0].NewStartingIndex);
            Assert.Equal(2, changes[1].NewStartingIndex);
            Assert.Equal(new object[] { 3, 4 }, changes[1].NewItems.Cast<object>().ToArray());
        }

        [Fact]
        public void ObservableListReportsASuppressedBatchAsOneReset()
        {
            var list = new ObservableList<int> { 1 };
            var changes = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => changes.Add(e);

            // A suppressed batch followed by UpdateCollection with Reset produces exactly one
            // Reset event and clears suppression.
            list.SuppressPropertyChange = true;
            list.Add(2);
            list.Remove(1);
            list.UpdateCollection(NotifyCollectionChangedAction.Reset);

            Assert.Single(changes);
            Assert.Equal(NotifyCollectionChangedAction.Reset, changes[0].Action);
            Assert.False(list.SuppressPropertyChange);
        }
    }
}
