/*
 * Holds shared compile-time constants: a notification channel ID, a delay between log messages,
 * notification IDs, the service-started and broadcast keys, intent action strings for controlling
 * the service, and USB broadcast action names.
 */
using System;

namespace Wrap.Droid
{
    public static class Constants
    {
        //Notification channel ID that Sarah will register
        public const string SARAH_CHANNEL_ID = "com.lorvito.sarah";
        //The default time between log messages
        public const int DELAY_BETWEEN_LOG_MESSAGES = 5000; // 5s

        /* Service Keys */
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;
        public const string SERVICE_STARTED_KEY = "has_service_been_started";

        public const string BROADCAST_MESSAGE_KEY = "broadcast_message";
        public const string NOTIFICATION_BROADCAST_ACTION = "Sarah.Notification.Action";


        //Service Actions
        public const string ACTION_START_SERVICE = "Sarah.action.START_SERVICE";
        /// <summary>
        /// The stop, restart, reload-config and main-activity actions share the start action's
        /// prefix, so an intent filter must list each one separately.
        /// </summary>
        public const string ACTION_STOP_SERVICE = "Sarah.action.STOP_SERVICE";
        public const string ACTION_RESTART_SERVICE = "Sarah.action.RESTART_SERVICE";
        public const string ACTION_RELOAD_CONFIG_SERVICE = "Sarah.action.RELOAD_CONFIG_SERVICE";
        public const string ACTION_MAIN_ACTIVITY = "Sarah.action.MAIN_ACTIVITY";

        //Notification values
        public const int NETWORK_NOTIFICATION_ID = 5000;
        /// <summary>
        /// The network, low-battery and running-service IDs all differ, so each notification can be
        /// posted or cancelled without replacing another.
        /// </summary>
        public const int LOWBATTERY_NOTIFICATION_ID = 5001;

        /*USB*/
        public const string USBStateChangeAction = "android.hardware.usb.action.USB_STATE";
        /// <summary>
        /// These two match the platform's USB attach and detach intent actions.
        /// </summary>
        public const string USBDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string USBDeviceDettached = "android.hardware.usb.action.USB_DEVICE_DETACHED";
    }
}
