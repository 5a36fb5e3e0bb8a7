namespace Foundation
{
    public enum eSvValueTypes
    {
        AVBStreamID,
        Matrix,
        String,
        Integer,
        NullValue,
        Unknown,
        BYTE_ARRAY,
        WORD,
        Binary,
        ComplexData,
        ASCIIZSTRING,
        Unicode,
        SVVT_BYTE_BUFFER,
        SVVT_ENCODED_STRING,
        Schedule,
        ATTRIB_TYPE_STRING,
        Broadcast,
        Block,
        Block2,
    }
}
