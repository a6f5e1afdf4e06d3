/*
 * Shows a topmost message window that closes itself after the given number of seconds. The
 * constructor sets the Tip label, starts a DispatcherTimer on the UI thread and shows the window.
 * The first tick stops the timer, removes its handler and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Timers;

namespace Common {
    public partial class ToastWindow : Window {
        public ToastWindow(string aTip, double time) {
            InitializeComponent();

            this.Topmost = true;
            this.Tip.Content = aTip;
            StartCloseTimer(time);
            Show();
        }

        private void StartCloseTimer(double time) {
            DispatcherTimer closeTimer = new DispatcherTimer ();
            closeTimer.Interval = TimeSpan.FromSeconds (time );
            closeTimer.Tick += new EventHandler (TimerTick);

            // 启动计时器
            closeTimer.Start ();
        }
        //当计时器倒计时结束时关闭窗口 
        void TimerTick (object sender , EventArgs e) {
            DispatcherTimer closeTimer = (DispatcherTimer)sender;
            closeTimer.Stop();
            closeTimer.Tick -= TimerTick;
            Close();
        }
	}
}
