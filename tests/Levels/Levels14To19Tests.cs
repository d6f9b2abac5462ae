using UnityEngine;
using Xunit;

public class Levels14To19Tests
{
}
