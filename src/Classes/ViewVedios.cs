/*
 * Plain data holder for one video entry: two ids, a name, a link and a description, with no
 * behavior.
 */
namespace NewTeacher.Classes
{
    public class ViewVedios
    {
        public int ServerVideoID { get; set; }
        public int ServerPartVideoID { get; set; }
        public string VideoName { get; set; }
        public string VideoLink { get; set; }
        public string VedioDescreption { get; set; }
    }
}
