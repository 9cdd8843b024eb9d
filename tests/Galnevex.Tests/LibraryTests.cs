using Galnevex.Library.Data;
using Xunit;

namespace Galnevex.Tests
{
    public class LibraryTests
    {
    }
}
