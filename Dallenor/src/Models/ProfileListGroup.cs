/*
 * A List of Profile that also carries a read-only Index and Name, both set once at construction.
 */
using System.Collections.Generic;

namespace Dallenor.Models
{
    class ProfileListGroup : List<Profile>
    {
        public int Index { get; }
        public string Name { get;}

        public ProfileListGroup(int index, string name)
        {
            Index = index;
            Name = name;
        }
    }
}
