/*
 * Models a received notification whose Type is chosen by the constructor used. Title and
 * description give Normal, a data dictionary alone gives Silent, and all three together give Mix.
 */
using Calnorex.Dorvenia.Commons.Enums;

using System;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.CustomObjects
{
    public class NotificationResult
    {
        public NotificationResult(string title, string description)
        {
            Title = title;
            Description = description;
            Type = NotificationType.Normal;
        }

        /// <summary>
        /// Title and Description stay null for a silent notification.
        /// </summary>
        public NotificationResult(Dictionary<string, string> data)
        {
            Type = NotificationType.Silent;
            Data = data;
        }

        public NotificationResult(string title, string description, Dictionary<string, string> data)
        {
            Title = title;
            Description = description;
            Type = NotificationType.Mix;
            Data = data;
        }

        /// <summary>
        /// Leaves Type at the enum's default value and every reference property null.
        /// </summary>
        public NotificationResult() { }

        /// <summary>
        /// Titre
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        public NotificationType Type { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        public Dictionary<string, string> Data { get; set; }
    }
}
