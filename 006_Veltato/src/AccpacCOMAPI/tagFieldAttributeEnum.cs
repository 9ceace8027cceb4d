/*
 * Field attribute bits for a COM view field, each a distinct power of two; the serializer tests
 * FLD_KEY and FLD_EDITABLE.
 */
using System.Runtime.InteropServices;

namespace AccpacCOMAPI {
    [TypeIdentifier("4e5368a1-a652-11d2-9b94-00104b71eb3f", "AccpacCOMAPI.tagFieldAttributeEnum")]
    public enum tagFieldAttributeEnum {
        FLD_CHANGED = 1,
        FLD_ENABLED = 2,
        FLD_EDITABLE = 4,
        FLD_KEY = 8,
        FLD_CALCULATE = 16,
        FLD_TYPE = 32,
        FLD_PRESENTATION = 64,
        FLD_REQUIRED = 128,
        FLD_CHECKEDITABLE = 256
    }
}
