// Plain stand-in for SimpleJSON: only the members the scripts call, parsing and writing handed to System.Text.Json.Nodes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string pText)
        {
            if (string.IsNullOrWhiteSpace(pText))
            {
                return null;
            }
            return new JSONNode(JsonNode.Parse(pText), false);
        }
    }

    public enum JSONTextMode
    {
        Compact,
        Indent
    }

    public class JSONNode
    {
        private readonly JsonNode mNode;
        private readonly bool mMissing;

        internal JSONNode(JsonNode pNode, bool pMissing)
        {
            mNode = pNode;
            mMissing = pMissing;
        }

        private static JSONNode Missing => new JSONNode(null, true);

        public JSONNode this[string pKey]
        {
            get
            {
                if (!mMissing && mNode is JsonObject lObject && pKey != null && lObject.TryGetPropertyValue(pKey, out JsonNode lChild))
                {
                    return new JSONNode(lChild, false);
                }
                return Missing;
            }
            set
            {
                // Setting a key on a missing node does nothing here. In SimpleJSON, assigning to a
                // missing child creates it in its parent.
                if (!mMissing && mNode is JsonObject lObject && pKey != null)
                {
                    // The value is copied in, so later changes to the assigned node do not reach
                    // this object. SimpleJSON stores the node itself.
                    lObject[pKey] = value?.mNode?.DeepClone();
                }
            }
        }

        public JSONNode this[int pIndex]
        {
            get
            {
                if (!mMissing && pIndex >= 0 && pIndex < Count)
                {
                    if (mNode is JsonArray lArray)
                    {
                        return new JSONNode(lArray[pIndex], false);
                    }
                    if (mNode is JsonObject lObject)
                    {
                        return new JSONNode(lObject.ElementAt(pIndex).Value, false);
                    }
                }
                return Missing;
            }
        }

        public int Count => mMissing ? 0 : mNode switch
        {
            JsonArray lArray => lArray.Count,
            JsonObject lObject => lObject.Count,
            _ => 0
        };

        public string Value
        {
            get
            {
                if (mMissing)
                {
                    return "";
                }
                if (mNode == null)
                {
                    return "null";
                }
                return mNode.GetValueKind() switch
                {
                    JsonValueKind.String => mNode.GetValue<string>(),
                    JsonValueKind.Number => mNode.ToJsonString(),
                    JsonValueKind.True => "true",
                    JsonValueKind.False => "false",
                    JsonValueKind.Null => "null",
                    _ => ""
                };
            }
        }

        public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double lNumber) ? (int)lNumber : 0;

        public IEnumerable<string> Keys => !mMissing && mNode is JsonObject lObject ? lObject.Select(pPair => pPair.Key).ToList() : Enumerable.Empty<string>();

        public static implicit operator string(JSONNode pNode) => pNode == null ? null : pNode.Value;

        public static implicit operator JSONNode(string pText) => new JSONNode(pText == null ? null : JsonValue.Create(pText), false);

        /// <summary>
        /// A JSON null value is not equal to null here, unlike SimpleJSON's null node. Each index
        /// read wraps a new node, so two reads of one child never compare equal, whereas SimpleJSON
        /// hands back the stored node.
        /// </summary>
        public static bool operator ==(JSONNode pA, object pB) => pB is null ? pA is null || pA.mMissing : ReferenceEquals(pA, pB);

        public static bool operator !=(JSONNode pA, object pB) => !(pA == pB);

        public override bool Equals(object pOther) => this == pOther;

        public override int GetHashCode() => base.GetHashCode();

        public void WriteToStringBuilder(StringBuilder pSb, int pIndent, int pIndentInc, JSONTextMode pMode)
        {
            if (mMissing)
            {
                return;
            }
            if (mNode == null)
            {
                pSb.Append("null");
                return;
            }
            bool lIndent = pMode == JSONTextMode.Indent;
            JsonSerializerOptions lOptions = new JsonSerializerOptions
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                WriteIndented = lIndent,
                IndentSize = Math.Clamp(pIndentInc, 0, 127),
                NewLine = "\n"
            };
            string lText = mNode.ToJsonString(lOptions);
            if (lIndent && pIndent > 0)
            {
                lText = lText.Replace("\n", "\n" + new string(' ', pIndent));
            }
            pSb.Append(lText);
        }

        public override string ToString()
        {
            StringBuilder lSb = new StringBuilder();
            WriteToStringBuilder(lSb, 0, 0, JSONTextMode.Compact);
            return lSb.ToString();
        }
    }
}
