// Stand-in for the toast library (not served here). It shows each message for real: a small
// window at a corner of the parent window, closed when its lifetime ends, with no more than the
// maximum count open at once (the oldest closes first).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;

namespace ToastNotifications
{
    public class NotifierConfiguration
    {
        public WindowPositionProvider PositionProvider { get; set; }
        public TimeAndCountBasedLifetimeSupervisor LifetimeSupervisor { get; set; }
        public Dispatcher Dispatcher { get; set; }
    }

    /// <summary>
    /// Has no Dispose or ClearMessages, unlike the library's Notifier, so open toasts close only
    /// when their lifetime ends or the count limit pushes them out.
    /// </summary>
    public class Notifier
    {
        private const double Gap = 5;
        private readonly NotifierConfiguration _configuration = new NotifierConfiguration();
        private readonly List<Window> _toasts = new List<Window>();

        public Notifier(Action<NotifierConfiguration> configureAction)
        {
            configureAction(_configuration);
        }

        /// <summary>
        /// Takes a text and a brush, unlike the library's Notify, which takes a function that
        /// creates the notification.
        /// </summary>
        public void Notify(string message, Brush background)
        {
            (_configuration.Dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(new Action(() => Show(message, background)));
        }

        private void Show(string message, Brush background)
        {
            var supervisor = _configuration.LifetimeSupervisor;
            while (_toasts.Count > 0 && _toasts.Count >= supervisor.MaximumNotificationCount.Count)
            {
                _toasts[0].Close();
            }

            var toast = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                SizeToContent = SizeToContent.WidthAndHeight,
                Background = background,
                Content = new TextBlock
                {
                    Text = message,
                    Foreground = Brushes.White,
                    Margin = new Thickness(12, 8, 12, 8),
                    MaxWidth = 300,
                    TextWrapping = TextWrapping.Wrap
                }
            };
            var timer = new DispatcherTimer { Interval = supervisor.NotificationLifetime };
            timer.Tick += (sender, e) => toast.Close();
            toast.Closed += (sender, e) =>
            {
                timer.Stop();
                _toasts.Remove(toast);
                Arrange();
            };
            _toasts.Add(toast);
            toast.Show();
            Arrange();
            timer.Start();
        }

        /// <summary>
        /// The newest toast sits at the corner; older ones are stacked away from it.
        /// </summary>
        private void Arrange()
        {
            double stacked = 0;
            for (int i = _toasts.Count - 1; i >= 0; i--)
            {
                var toast = _toasts[i];
                var position = _configuration.PositionProvider.GetPosition(toast.ActualWidth, toast.ActualHeight, stacked);
                toast.Left = position.X;
                toast.Top = position.Y;
                stacked += toast.ActualHeight + Gap;
            }
        }
    }
}

namespace ToastNotifications.Position
{
    public enum Corner
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// This stub's GetPosition takes an extra stacked offset, and the class raises no event when
    /// the parent window moves, so open toasts stay where they were placed. The library's provider
    /// takes only width and height and reports parent moves.
    /// </summary>
    public class WindowPositionProvider
    {
        private readonly Window _parentWindow;
        private readonly Corner _corner;
        private readonly double _offsetX;
        private readonly double _offsetY;

        public WindowPositionProvider(Window parentWindow, Corner corner, double offsetX, double offsetY)
        {
            _parentWindow = parentWindow;
            _corner = corner;
            _offsetX = offsetX;
            _offsetY = offsetY;
        }

        /// <summary>
        /// Where a toast of this size goes, moved inwards by stacked; with no parent window the
        /// screen's work area stands in for it.
        /// </summary>
        public Point GetPosition(double width, double height, double stacked)
        {
            Rect area = _parentWindow == null || _parentWindow.WindowState != WindowState.Normal
                ? SystemParameters.WorkArea
                : new Rect(_parentWindow.Left, _parentWindow.Top, _parentWindow.ActualWidth, _parentWindow.ActualHeight);
            bool right = _corner == Corner.TopRight || _corner == Corner.BottomRight;
            bool bottom = _corner == Corner.BottomLeft || _corner == Corner.BottomRight;
            double x = right ? area.Right - width - _offsetX : area.Left + _offsetX;
            double y = bottom ? area.Bottom - height - _offsetY - stacked : area.Top + _offsetY + stacked;
            return new Point(x, y);
        }
    }
}

namespace ToastNotifications.Lifetime
{
    public class MaximumNotificationCount
    {
        private MaximumNotificationCount(int count)
        {
            Count = count;
        }

        public int Count { get; }

        public static MaximumNotificationCount FromCount(int count)
        {
            return new MaximumNotificationCount(count);
        }
    }

    public class TimeAndCountBasedLifetimeSupervisor
    {
        public TimeAndCountBasedLifetimeSupervisor(TimeSpan notificationLifetime, MaximumNotificationCount maximumNotificationCount)
        {
            NotificationLifetime = notificationLifetime;
            MaximumNotificationCount = maximumNotificationCount;
        }

        public TimeSpan NotificationLifetime { get; }
        public MaximumNotificationCount MaximumNotificationCount { get; }
    }
}

namespace ToastNotifications.Messages
{
    public static class NotifierMessages
    {
        public static void ShowError(this Notifier notifier, string message)
        {
            notifier.Notify(message, Brushes.Firebrick);
        }

        public static void ShowWarning(this Notifier notifier, string message)
        {
            notifier.Notify(message, Brushes.DarkOrange);
        }

        public static void ShowInformation(this Notifier notifier, string message)
        {
            notifier.Notify(message, Brushes.SteelBlue);
        }
    }
}
