// Stand-in for the plug-in's hidden-string table, which is not part of this source. Each method
// returns its own name; it decodes nothing.
namespace az
{
    internal static class bl
    {
        public static string a() { return nameof(a); }
        public static string aa() { return nameof(aa); }
        public static string aB() { return nameof(aB); }
        public static string ab() { return nameof(ab); }
        public static string aC() { return nameof(aC); }
        public static string ac() { return nameof(ac); }
        public static string y() { return nameof(y); }
        public static string aD() { return nameof(aD); }
        public static string Z() { return nameof(Z); }
        public static string z() { return nameof(z); }
        public static string aA() { return nameof(aA); }
        public static string D() { return nameof(D); }
        public static string ak() { return nameof(ak); }
        public static string aL() { return nameof(aL); }
        public static string al() { return nameof(al); }
        public static string aM() { return nameof(aM); }
        public static string am() { return nameof(am); }
        public static string aN() { return nameof(aN); }
        public static string C() { return nameof(C); }
        public static string c() { return nameof(c); }
        public static string an() { return nameof(an); }
        public static string aO() { return nameof(aO); }
        public static string ao() { return nameof(ao); }
        public static string d() { return nameof(d); }
        public static string E() { return nameof(E); }
        public static string e() { return nameof(e); }
        public static string F() { return nameof(F); }
        public static string f() { return nameof(f); }
        public static string G() { return nameof(G); }
        public static string g() { return nameof(g); }
        public static string H() { return nameof(H); }
        public static string h() { return nameof(h); }
        public static string I() { return nameof(I); }
    }
}
