// Stand-in for MIL's code types (MilCommon).
namespace MilCommon
{
    public enum eMilCodeType
    {
        CODE128,
        CODE39,
        DATAMATRIX,
        QRCODE,
    }
}
