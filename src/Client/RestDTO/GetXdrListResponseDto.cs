/*
 * Describes the XDR list reply. Newtonsoft fills XdrList with one XdrListDto per record, and each
 * record may carry an AuxXdrs array of AuxXdrDto entries. Keys absent from the JSON leave
 * properties at their defaults, so a missing array stays null and a missing number stays 0. A JSON
 * null in a non-nullable long, double or DateTimeOffset property makes deserialization throw.
 * Among the non-string fields, only IRate accepts null.
 */
using Newtonsoft.Json;
using System;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetXdrListResponseDto
    {
        /// <summary>
        /// Stays null when the reply has no xdr_list key, and is an empty array when the key holds
        /// [].
        /// </summary>
        [JsonProperty("xdr_list")]
        public XdrListDto[] XdrList { get; set; }

        public class XdrListDto
        {
            [JsonProperty("subdivision")]
            public string Subdivision { get; set; }

            [JsonProperty("i_service")]
            public long IService { get; set; }

            [JsonProperty("disconnect_reason")]
            public string DisconnectReason { get; set; }

            [JsonProperty("i_dest")]
            public long IDest { get; set; }

            [JsonProperty("CLD")]
            public string Cld { get; set; }

            [JsonProperty("i_xdr")]
            public long IXdr { get; set; }

            [JsonProperty("failed")]
            public long Failed { get; set; }

            [JsonProperty("beneficiary_account_id")]
            public string BeneficiaryAccountId { get; set; }

            [JsonProperty("i_account")]
            public long IAccount { get; set; }

            [JsonProperty("CLI")]
            public string Cli { get; set; }

            /// <summary>
            /// Newtonsoft parses this from the JSON date text. The unix_connect_time and
            /// unix_disconnect_time fields arrive as separate raw longs and are not derived from
            /// these values.
            /// </summary>
            [JsonProperty("connect_time")]
            public DateTimeOffset ConnectTime { get; set; }

            /// <summary>
            /// A double, unlike ChargedQuantity, which is a long and holds whole numbers only.
            /// </summary>
            [JsonProperty("charged_amount")]
            public double ChargedAmount { get; set; }

            [JsonProperty("bill_time")]
            public DateTimeOffset BillTime { get; set; }

            /// <summary>
            /// Nullable, so a JSON null or a missing i_rate leaves IRate null instead of failing.
            /// </summary>
            [JsonProperty("i_rate")]
            public long? IRate { get; set; }

            [JsonProperty("bit_flags")]
            public long BitFlags { get; set; }

            [JsonProperty("is_split")]
            public long IsSplit { get; set; }

            [JsonProperty("unix_connect_time")]
            public long UnixConnectTime { get; set; }

            [JsonProperty("country")]
            public string Country { get; set; }

            [JsonProperty("history")]
            public string History { get; set; }

            [JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            /// <summary>
            /// NullValueHandling.Ignore, used here and on both h323 ids, skips null tokens when
            /// reading and omits these keys when writing if they are null.
            /// </summary>
            [JsonProperty("call_id", NullValueHandling = NullValueHandling.Ignore)]
            public string CallId { get; set; }

            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("account_id")]
            public string AccountId { get; set; }

            [JsonProperty("unix_disconnect_time")]
            public long UnixDisconnectTime { get; set; }

            [JsonProperty("setup_time")]
            public long SetupTime { get; set; }

            /// <summary>
            /// Null when the record has no aux_xdrs key.
            /// </summary>
            [JsonProperty("aux_xdrs")]
            public AuxXdrDto[] AuxXdrs { get; set; }

            [JsonProperty("charged_quantity")]
            public long ChargedQuantity { get; set; }

            [JsonProperty("disconnect_cause")]
            public long DisconnectCause { get; set; }

            [JsonProperty("i_customer")]
            public long ICustomer { get; set; }

            [JsonProperty("h323_conf_id", NullValueHandling = NullValueHandling.Ignore)]
            public string H323ConfId { get; set; }

            [JsonProperty("disconnect_time")]
            public DateTimeOffset DisconnectTime { get; set; }

            [JsonProperty("h323_incoming_conf_id", NullValueHandling = NullValueHandling.Ignore)]
            public string H323IncomingConfId { get; set; }
        }

        /// <summary>
        /// One entry of a record's aux_xdrs array, nested beside XdrListDto and reached only
        /// through XdrListDto.AuxXdrs.
        /// </summary>
        public class AuxXdrDto
        {
            [JsonProperty("value")]
            public long Value { get; set; }

            [JsonProperty("xdr_time")]
            public DateTimeOffset XdrTime { get; set; }

            [JsonProperty("xdr_column_id")]
            public string XdrColumnId { get; set; }
        }
    }
}
