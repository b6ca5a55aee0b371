/*
 * Tests whether bit pos of bits is set, counting from zero.
 */
namespace MelsaRia.Tools
{
  public static class Bits
  {
    public static bool IsBitSet(uint bits, int pos)
    {
      return (bits & (1 << pos)) != 0;
    }

  }
}
