/*
 * Badge identifiers with explicit numeric values; Founder is the only one, valued 1.
 */
using LitJson;


namespace TelneRen.Backend.VO
{
    public enum BadgeID
    {
        Founder = 1
    }
}
