using UnityEngine;
using Xunit;

public class Levels8To13Tests
{
}
