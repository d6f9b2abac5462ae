using UnityEngine;
using Xunit;

public class Levels20To26Tests
{
}
