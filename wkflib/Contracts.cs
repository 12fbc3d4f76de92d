namespace wkflib { internal class _Dummy { } }
