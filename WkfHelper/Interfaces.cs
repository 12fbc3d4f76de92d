namespace WkfHelper { internal class _Dummy { } }
