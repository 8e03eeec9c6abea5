// Stand-in for the maker's DataStorage.SharedObjects_S library: the calibration-curve types.
namespace DataStorage.SharedObjects_S
{
    public enum CurveTypeEnum
    {
        Linear,                   // c1·X + c0
        LinearThruZero,           // c1·X
        Linear2Point,             // interpolation between neighbouring standards
        SecondDegreePoly,         // c2·X² + c1·X + c0
        SecondDegreePolyThruZero, // c2·X² + c1·X
        ThirdDegreePoly,          // c3·X³ + c2·X² + c1·X + c0
        ThirdDegreePolyThruZero   // c3·X³ + c2·X² + c1·X
    }
}
