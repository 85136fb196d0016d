/*
 * OrderData describes one order record for Newtonsoft.Json deserialization. Each property is
 * mapped by JsonProperty to the snake_case key of the same name. The class has only
 * auto-properties and no logic, so values are stored exactly as the converter produces them. Most
 * value-type fields are nullable, so a JSON null or an absent key leaves them null. The exception
 * is id, a plain int that stays 0 when its key is absent. Sizes use mixed types: height and width
 * are strings, while thick, count and the money fields are numeric.
 */
using Newtonsoft.Json;
using System;

namespace Optimizer
{
    public class OrderData
    {
        /// <summary>
        /// The attribute names equal the property names, so renaming a C# property keeps its JSON
        /// key unchanged.
        /// </summary>
        [JsonProperty("customer")]
        public string customer { get; set; }
        [JsonProperty("telephone")]
        public string telephone { get; set; }
        [JsonProperty("address")]
        public string address { get; set; }
        [JsonProperty("phone")]
        public string phone { get; set; }
        [JsonProperty("fax")]
        public string fax { get; set; }
        [JsonProperty("province")]
        public string province { get; set; }
        [JsonProperty("status_label")]
        public string status_label { get; set; }
        /// <summary>
        /// The only non-nullable int here. A missing key leaves it at 0, and a JSON null cannot be
        /// stored in int, so Newtonsoft raises a serialization error instead.
        /// </summary>
        [JsonProperty("id")]
        public int id { get; set; }
        /// <summary>
        /// Being nullable, these reference ids keep an absent or null link (null) apart from a real
        /// value of 0.
        /// </summary>
        [JsonProperty("group_id")]
        public int? group_id { get; set; }
        [JsonProperty("finance_group_id")]
        public int? finance_group_id { get; set; }
        [JsonProperty("warehouse_id")]
        public int? warehouse_id { get; set; }
        [JsonProperty("order_code")]
        public string order_code { get; set; }
        [JsonProperty("barcode")]
        public string barcode { get; set; }
        [JsonProperty("sub_code")]
        public string sub_code { get; set; }
        [JsonProperty("group_sub_code")]
        public string group_sub_code { get; set; }
        [JsonProperty("production_sub_code")]
        public string production_sub_code { get; set; }
        [JsonProperty("customer_id")]
        public int? customer_id { get; set; }
        [JsonProperty("user_id")]
        public int? user_id { get; set; }
        [JsonProperty("buyer")]
        public string buyer { get; set; }
        [JsonProperty("handler")]
        public string handler { get; set; }
        [JsonProperty("product_name")]
        public string product_name { get; set; }
        [JsonProperty("product_code")]
        public string product_code { get; set; }
        [JsonProperty("contract_code")]
        public string contract_code { get; set; }
        [JsonProperty("color")]
        public string color { get; set; }
        [JsonProperty("photo_id")]
        public int? photo_id { get; set; }
        [JsonProperty("is_script_lock")]
        public int? is_script_lock { get; set; }
        [JsonProperty("size_type")]
        public int? size_type { get; set; }
        /// <summary>
        /// height and width are text, unlike the numeric thick, so they must be parsed before any
        /// arithmetic, and text that does not parse has to be handled by the caller.
        /// </summary>
        [JsonProperty("height")]
        public string height { get; set; }
        [JsonProperty("width")]
        public string width { get; set; }
        [JsonProperty("thick")]
        public double? thick { get; set; }
        [JsonProperty("count")]
        public int? count { get; set; }
        /// <summary>
        /// Prices and totals are double?, so sums of them carry binary rounding, and null means the
        /// key was null or missing rather than zero.
        /// </summary>
        [JsonProperty("price")]
        public double? price { get; set; }
        [JsonProperty("area")]
        public double? area { get; set; }
        [JsonProperty("cost")]
        public double? cost { get; set; }
        [JsonProperty("money_sum")]
        public double? money_sum { get; set; }
        [JsonProperty("discount")]
        public double? discount { get; set; }
        [JsonProperty("money")]
        public double? money { get; set; }
        [JsonProperty("pay_percent")]
        public double? pay_percent { get; set; }
        [JsonProperty("customer_note")]
        public string customer_note { get; set; }
        [JsonProperty("work_note")]
        public string work_note { get; set; }
        [JsonProperty("delivery")]
        public string delivery { get; set; }
        [JsonProperty("project_addr")]
        public string project_addr { get; set; }
        /// <summary>
        /// By default Newtonsoft parses ISO 8601 date strings into DateTime. A trailing Z gives Utc
        /// kind, an offset is converted to Local, and text without either stays Unspecified.
        /// </summary>
        [JsonProperty("order_time")]
        public DateTime? order_time { get; set; }
        [JsonProperty("due_time")]
        public DateTime? due_time { get; set; }
        /// <summary>
        /// These flags have three states: true, false, and null for a value that was null or
        /// absent.
        /// </summary>
        [JsonProperty("finish_product")]
        public Boolean? finish_product { get; set; }
        [JsonProperty("if_delivery")]
        public Boolean? if_delivery { get; set; }
        [JsonProperty("request_product")]
        public Boolean? request_product { get; set; }
        [JsonProperty("all_done")]
        public Boolean? all_done { get; set; }
        [JsonProperty("exception")]
        public Boolean? exception { get; set; }
        /// <summary>
        /// status is free text rather than an enum, so any value the JSON supplies is stored
        /// without checking.
        /// </summary>
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("try_uid")]
        public int? try_uid { get; set; }
        [JsonProperty("make_ready_time")]
        public DateTime? make_ready_time { get; set; }
        [JsonProperty("start_time")]
        public DateTime? start_time { get; set; }
        [JsonProperty("delivery_time")]
        public DateTime? delivery_time { get; set; }
        [JsonProperty("delivery_scheme")]
        public string delivery_scheme { get; set; }
        [JsonProperty("show_image_id")]
        public int? show_image_id { get; set; }
        [JsonProperty("change_image_id")]
        public int? change_image_id { get; set; }
        [JsonProperty("workgroup")]
        public string workgroup { get; set; }
        [JsonProperty("brand_id")]
        public int? brand_id { get; set; }
        [JsonProperty("factory_id")]
        public int? factory_id { get; set; }
        [JsonProperty("project_addr_py")]
        public string project_addr_py { get; set; }
        [JsonProperty("discount_note")]
        public string discount_note { get; set; }
        [JsonProperty("photo_url")]
        public string photo_url { get; set; }
        [JsonProperty("delivery_cost_id")]
        public int? delivery_cost_id { get; set; }
        /// <summary>
        /// priority is null when not supplied, so any ordering by it has to decide where null
        /// entries fall.
        /// </summary>
        [JsonProperty("priority")]
        public int? priority { get; set; }
    }
}
