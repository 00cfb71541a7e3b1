// Stand-in for DevExpress.Mvvm.EnumMemberInfo (DevExpress MVVM framework): one member of an enum as an editor lists it,
// its value (Id) with its display name and description.
namespace DevExpress.Mvvm
{
    public class EnumMemberInfo
    {
        public EnumMemberInfo(object id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public object Id { get; }

        public string Name { get; }

        public string Description { get; }

        public override string ToString() => Name;
    }
}
