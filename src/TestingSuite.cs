/*
 * Singleton with a PerformAllTests entry point whose body is empty.
 */
using MEC;
using UnityEngine;

public class TestingSuite : SingletonKTBehavior<TestingSuite>
{
  public void PerformAllTests()
  {
  }
}
