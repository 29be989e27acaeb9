Shader "Game/UI/UIGray" {}
