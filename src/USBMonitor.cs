/*
 * Runs two WMI event watchers in root\CIMV2, one for __InstanceCreationEvent and one for
 * __InstanceDeletionEvent, both limited to Win32_USBControllerDevice instances and wired to the
 * caller's handlers. withinInterval becomes the WQL WITHIN polling period, so a plug or unplug can
 * take up to that long to be reported. The handlers run on a thread WMI picks, not the UI thread.
 * RemoveUSBEventWatcher stops and disposes both watchers and clears the fields, so it can also run
 * before any watcher was added or run twice.
 */
using System;
using System.Management;

namespace DT_195
{
    /// <summary>
    /// Watches USB devices coming and going through WMI.
    /// </summary>
    public class USBMonitor
    {
        private ManagementEventWatcher insertWatcher;
        private ManagementEventWatcher removeWatcher;

        public void AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            insertWatcher = StartWatcher("__InstanceCreationEvent", usbInsertHandler, withinInterval);
            removeWatcher = StartWatcher("__InstanceDeletionEvent", usbRemoveHandler, withinInterval);
        }

        private static ManagementEventWatcher StartWatcher(string eventClass, EventArrivedEventHandler handler, TimeSpan withinInterval)
        {
            WqlEventQuery query = new WqlEventQuery(eventClass, withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'");
            ManagementEventWatcher watcher = new ManagementEventWatcher(new ManagementScope("root\\CIMV2"), query);
            watcher.EventArrived += handler;
            watcher.Start();
            return watcher;
        }

        public void RemoveUSBEventWatcher()
        {
            foreach (ManagementEventWatcher watcher in new[] { insertWatcher, removeWatcher })
            {
                if (watcher != null)
                {
                    watcher.Stop();
                    watcher.Dispose();
                }
            }
            insertWatcher = null;
            removeWatcher = null;
        }

        /// <summary>
        /// The event's TargetInstance as a device; an empty array when it holds none.
        /// </summary>
        public static USBControllerDevice[] WhoUSBControllerDevice(EventArrivedEventArgs e)
        {
            // In creation and deletion events TargetInstance is the embedded
            // Win32_USBControllerDevice; the as cast turns anything else into the empty-array
            // case.
            ManagementBaseObject target = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            if (target == null)
                return new USBControllerDevice[0];
            return new[]
            {
                new USBControllerDevice
                {
                    // Antecedent and Dependent hold WMI object paths as strings: the USB
                    // controller and the device attached to it.
                    Antecedent = target["Antecedent"] as string,
                    Dependent = target["Dependent"] as string
                }
            };
        }
    }
}
