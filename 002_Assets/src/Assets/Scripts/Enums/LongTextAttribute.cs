using System;

// Marks a string field whose inspector text box is multi-line.
[AttributeUsage(AttributeTargets.Field)]
public class LongTextAttribute : Attribute
{
}
