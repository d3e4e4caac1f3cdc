/*
 * A templated control for one book that turns user actions into bubbling routed events. The static
 * constructor registers four events and three routed commands with class-level bindings. When a
 * command such as ReadCommand executes on an item, its handler raises the matching event
 * (ReadEvent, DownloadRequestedEvent or DeleteEvent) from that item, so an ancestor can handle all
 * items with one handler. Double-clicking the template's PART_Container canvas raises
 * BookItemClickedEvent in the same way. The default style is keyed by the BookItem type.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI
{
    public class BookItem : Control
    {
        /// <summary>
        /// Each of these events bubbles with a plain RoutedEventHandler, and is raised with the
        /// item's DataContext passed as the event source rather than the control itself.
        /// </summary>
        public static readonly RoutedEvent BookItemClickedEvent;
        public static readonly RoutedEvent DownloadRequestedEvent;
        public static readonly RoutedEvent ReadEvent;
        public static readonly RoutedEvent DeleteEvent;

        /// <summary>
        /// Created once in InitializeCommands and exposed only through the read-only properties
        /// below.
        /// </summary>
        private static RoutedCommand _downloadCommand;
        private static RoutedCommand _readCommand;
        private static RoutedCommand _deleteCommand;

        private Canvas _container;


        static BookItem()
        {
            BookItemClickedEvent = EventManager.RegisterRoutedEvent("BookItemClicked",
                                                          RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                                          typeof(BookItem));
            DownloadRequestedEvent = EventManager.RegisterRoutedEvent("DownloadRequested",
                                                          RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                                          typeof(BookItem));
            ReadEvent = EventManager.RegisterRoutedEvent("Read",
                                                          RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                                          typeof(BookItem));
            DeleteEvent = EventManager.RegisterRoutedEvent("Delete",
                                                          RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                                          typeof(BookItem));

            // Runs once per AppDomain because this is the static constructor, so the commands and
            // their class bindings exist before any BookItem is built.
            InitializeCommands();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BookItem), new FrameworkPropertyMetadata(typeof(BookItem)));
        }

        public static RoutedCommand DownloadCommand
        {
            get
            {
                return _downloadCommand;
            }
        }
        public static RoutedCommand ReadCommand
        {
            get
            {
                return _readCommand;
            }
        }
        public static RoutedCommand DeleteCommand
        {
            get
            {
                return _deleteCommand;
            }
        }

        private static void InitializeCommands()
        {
            _downloadCommand = new RoutedCommand("DownloadCommand", typeof(BookItem));
            // A class command binding makes every BookItem handle the command without a
            // per-instance binding; the sender passed to the handler is the BookItem instance.
            CommandManager.RegisterClassCommandBinding(typeof(BookItem), new CommandBinding(_downloadCommand, OnDownloadCommand));

            _readCommand = new RoutedCommand("ReadCommand", typeof(BookItem));
            CommandManager.RegisterClassCommandBinding(typeof(BookItem), new CommandBinding(_readCommand, OnReadCommand));

            _deleteCommand = new RoutedCommand("DeleteCommand", typeof(BookItem));
            CommandManager.RegisterClassCommandBinding(typeof(BookItem), new CommandBinding(_deleteCommand, OnDeleteCommand));
        }

        private static void OnDownloadCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // With the as-cast and null check, a sender that is not a BookItem does nothing.
            BookItem item = sender as BookItem;
            if (item != null)
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(BookItem.DownloadRequestedEvent, item.DataContext);
                item.RaiseEvent(newEventArgs);
            }
        }

        private static void OnReadCommand(object sender, ExecutedRoutedEventArgs e)
        {
            BookItem item = sender as BookItem;
            if (item != null)
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(BookItem.ReadEvent, item.DataContext);
                item.RaiseEvent(newEventArgs);
            }
        }

        private static void OnDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            BookItem item = sender as BookItem;
            if (item != null)
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(BookItem.DeleteEvent, item.DataContext);
                item.RaiseEvent(newEventArgs);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The container is found by name among the descendants; if the template has no Canvas
            // named PART_Container, double-click has no effect.
            _container = UIUtil.GetDescendantByName(this, "PART_Container") as Canvas;
            if (_container != null)
            {
                _container.MouseLeftButtonDown += new MouseButtonEventHandler(_container_MouseLeftButtonDown);
            }
        }

        private void _container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount of 2 or more counts as a double-click. A single click (ClickCount 1) is
            // left unhandled, so it goes on bubbling as usual.
            if (e.ClickCount > 1)
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(BookItem.BookItemClickedEvent, this.DataContext);
                this.RaiseEvent(newEventArgs);
                // Marking the mouse event handled stops it from bubbling further once the book
                // event has been raised.
                e.Handled = true;
            }
        }
    }
}
