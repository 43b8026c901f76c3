public static class FinalbossScene { public static void Build() { } }
