public static class MinibossScene { public static void Build() { } }
