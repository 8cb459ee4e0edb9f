/*
 * Declares the Inspectionary example enums: three cube controller settings, three cube positions,
 * three example types and five example property values, each numbered from 0.
 */
namespace SPStudios.Examples.Inspectionary
{
    public enum CubeControllerSetting
    {
        Horizontal,
        Vertical,
        Triangle
    }

    public enum ExampleCubeEnum
    {
        Left,
        Center,
        Right
    }

    public enum InspectionaryExampleType
    {
        Complex,
        Enum,
        Preconfigured
    }

    public enum PropertyTypeExampleEnum
    {
        ExampleValue1,
        ExampleValue2,
        ExampleValue3,
        ExampleValue4,
        ExampleValue5
    }
}
