/*
 * JSON shapes for an ad block, in which AdGroup carries a show flag and its items, mapped from
 * lowercase keys by Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalnoVel.BizModel.Entity
{
    public class AdGroup:EntityBase
    {
        [JsonProperty("isshow")]
        public bool IsShow
        { get; set; }

        [JsonProperty("item")]
        public ICollection<AdItem> Items
        { get; set; }
    }

    public class AdItem:EntityBase
    {
        [JsonProperty("text")]
        public string Text
        { get; set; }


        /// <summary>
        /// Type is a plain integer code read straight from the JSON.
        /// </summary>
        [JsonProperty("type")]
        public int Type
        { get; set; }

        [JsonProperty("url")]
        public string Url
        { get; set; }

        [JsonProperty("listid")]
        public string ListId
        { get; set; }

        [JsonProperty("desc")]
        public string Desc
        { get; set; }

        [JsonProperty("shortmsg")]
        public string ShortMsg
        { get; set; }
    }

    /// <summary>
    /// Adds an IsShow flag with no JsonProperty name, so Newtonsoft.Json maps it under its property
    /// name.
    /// </summary>
    public class AdItemExt : AdItem
    {
        public bool IsShow
        { get; set; }
    }
}
